/*
 * Event pairing a test cell id with a new channel name string, on top of EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellChannelRenamed : EventBase
    {
        public Guid TestCellId { get; set; }
        public string ChannelName { get; set; }

    }
}
