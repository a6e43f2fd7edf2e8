/*
 * Event data for taking a test cell out, with the experiment, cell group and experiment cell ids,
 * the HasPatButton flag and the inserted state value.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellRemoved : EventBase
    {
        public Guid              ExperimentId     { get; set; }
        public Guid              CellGroupId      { get; set; }
        public Guid              ExperimentCellId { get; set; }
        public bool              HasPatButton     { get; set; }
        public InsertedStateEnum InsertedStateEnum { get; set; }
    }
}
