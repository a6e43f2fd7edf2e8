/*
 * Exposes a read-write cell group Name string on any command implementing it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ICellGroupName : ICommand
{
    string Name { get; set; }
}
