/*
 * Exposes a type name that is init-only, so it can be set only during object initialization.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ITypeName : ICommand
{
    string TypeName { get; init; }
}
