/*
 * Event identifying a test cell and its cell group by id, with no other payload beyond EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ExperimentTestCellDisassembled : EventBase
    {
        public Guid CellGroupId { get; set; }
        public Guid TestCellId { get; set; }

    }
}
