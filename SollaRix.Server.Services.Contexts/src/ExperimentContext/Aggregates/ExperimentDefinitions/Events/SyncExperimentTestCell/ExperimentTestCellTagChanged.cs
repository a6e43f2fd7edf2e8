using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellTagChanged : EventBase
    {
        public Guid TestCellId { get; set; }
        /// <summary>
        /// Only the new tag text. TestCellId alone identifies the cell, with no group id.
        /// </summary>
        public string CellTag { get; set; }

    }
}
