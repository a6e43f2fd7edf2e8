/*
 * Command data for changing the number of cells in a group: the target CellGroupId,
 * ReusableTestCells given as IdHash entries, NewTestCells given as bare Guids, and a
 * CopyExperimentFinish flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups
{
    public class ChangeCellGroupNumberOfCells : CommandBase, ICellGroupId, IReusableTestCells, INewTestCells
    {
        public Guid CellGroupId { get; set; }

        public bool CopyExperimentFinish { get; set; }

        /// <summary>
        /// Both lists start empty, so a command built without setting them holds empty lists rather
        /// than null.
        /// </summary>
        public IList<IdHash> ReusableTestCells { get; set; } = new List<IdHash>();

        public IList<Guid> NewTestCells { get; set; } = new List<Guid>();
    }
}
