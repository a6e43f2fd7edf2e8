/*
 * Event carrying a cell group id and the last test cell id, on top of EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class CreateCellGroupCommandFinished : EventBase
    {
        public Guid CellGroupId { get; set; }
        public Guid LastTestCellId { get; set; }

    }
}
