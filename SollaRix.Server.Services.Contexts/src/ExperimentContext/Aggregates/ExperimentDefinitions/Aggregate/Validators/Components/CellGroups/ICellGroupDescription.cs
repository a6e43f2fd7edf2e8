/*
 * Exposes a cell group Description string on any command implementing it, so such commands share
 * one type.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public interface ICellGroupDescription : ICommand
{
    string Description { get; set; }
}
