/*
 * Exposes tags as one plain string rather than as a collection.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ITags : ICommand
{
    string Tags { get; set; }
}
