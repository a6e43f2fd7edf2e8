/*
 * Read-write composer name component for create-composers saga commands.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

public interface IComposerName : ICommand
{
    string Name { get; set; }
}
