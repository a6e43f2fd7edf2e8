/*
 * Event data for deleting a test cell, naming the experiment and cell group it belonged to, plus a
 * second experiment and group pair prefixed AvailableIn.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellDeleted : EventBase
    {
        public Guid ExperimentId { get;      set; }
        public Guid CellGroupId { get;       set; }
        public Guid AvailableInExperimentId   { get; set; }
        public Guid AvailableInCellGroupId    { get; set; }
    }
}
