/*
 * Event carrying a test cell id and an InsertedStateEnum from the SignalR test-cell contract,
 * without the device or channel data.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellRemoved : EventBase
    {
        public Guid TestCellId { get; set; }
        public InsertedStateEnum InsertedStateEnum { get; set; }
    }
}
