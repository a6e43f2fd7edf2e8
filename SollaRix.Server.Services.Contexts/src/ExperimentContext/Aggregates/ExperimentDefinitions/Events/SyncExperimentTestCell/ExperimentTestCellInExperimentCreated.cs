/*
 * Event linking a test cell id to an experiment cell id and a cell group id, plus the cell tag.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellInExperimentCreated : EventBase
    {
        public Guid TestCellId { get; set; }
        public string CellTag { get; set; }
        public Guid ExperimentCellId { get; set; }
        public Guid CellGroupId { get; set; }
    }
}
