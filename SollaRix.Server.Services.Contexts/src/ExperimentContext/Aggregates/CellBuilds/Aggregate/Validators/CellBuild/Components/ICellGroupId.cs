/*
 * Exposes a cell group Guid. A same-named event interface lives under Events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; set; }
}
