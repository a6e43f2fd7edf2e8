/*
 * Event data for taking a test cell apart, naming its experiment, cell group and cell build, plus
 * the AvailableIn experiment and group ids.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellDisassembled : EventBase
    {
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid CellBuildId      { get; set; }
        public Guid AvailableInExperimentId { get; set; }
        public Guid AvailableInCellGroupId { get; set; }
    }
}
