/*
 * Has the same CellTag shape as ICellTag but is a distinct type, so code can target either
 * separately.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;

public interface ICellTagInternal : ICommand
{
    string CellTag { get; set; }
}
