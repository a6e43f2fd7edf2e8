/*
 * Init-only cell group Guid component for update-custom-scripts saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts.Validators.Components;

public interface ICellGroupId : ICommand
{
    Guid CellGroupId { get; init; }
}
