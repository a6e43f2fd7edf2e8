/*
 * Event naming a cell group and the last test cell by id, plus a boolean CopyExperimentFinish
 * flag, on top of EventBase.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell
{
    public class ChangeNumberOfCellsCommandFinished : EventBase
    {
        public Guid CellGroupId { get; set; }
        public Guid LastTestCellId { get; set; }

        public bool CopyExperimentFinish { get; set; }

    }
}
