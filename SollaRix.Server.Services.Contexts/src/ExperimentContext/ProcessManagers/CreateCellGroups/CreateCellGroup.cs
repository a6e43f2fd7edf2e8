/*
 * Carries a request to create a cell group: its id, name, description, nominal temperature,
 * whether the temperature is controlled, and the reusable (id and hash) and new (id) test cells to
 * place in it.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups
{
    public class CreateCellGroup : CommandBase, ICellGroupDescription, ICellGroupName, ICellGroupTemperature, ICellGroupId,
        IReusableTestCells, INewTestCells
    {
        public string Description { get; set; }
        public Guid CellGroupId { get; set; }
        public string Name { get; set; }
        public double NominalTemperature { get; set; }
        public bool ControlTemperature { get; set; }
        /// <summary>
        /// Both cell lists start empty, so a request that names no cells has empty lists rather
        /// than null unless a caller sets null.
        /// </summary>
        public IList<IdHash> ReusableTestCells { get; set; } = new List<IdHash>();
        public IList<Guid> NewTestCells { get; set; } = new List<Guid>();
    }
}
