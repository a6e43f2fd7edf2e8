/*
 * Event recording a test cell with its device id, channel id and channel name, plus an
 * InsertedStateEnum value from the SignalR test-cell contract; the property shares its type's
 * name.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellInserted : EventBase
    {
        public Guid TestCellId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string ChannelName { get; set; }
        public InsertedStateEnum InsertedStateEnum { get; set; }

    }
}
