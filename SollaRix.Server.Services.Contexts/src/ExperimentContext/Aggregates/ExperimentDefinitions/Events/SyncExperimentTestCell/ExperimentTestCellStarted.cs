/*
 * Event naming a test cell together with the ids and display names of its device and channel, all
 * on top of EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellStarted : EventBase
    {
        public Guid TestCellId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }

    }
}
