/*
 * Exposes a replaceable ReusableTestCells list of IdHash entries on commands implementing this
 * interface.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface IReusableTestCells : ICommand
{
    IList<IdHash> ReusableTestCells { get; set; }
}
