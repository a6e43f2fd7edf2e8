/*
 * Init-only name component for commands in the duplicate-experiments saga's validators.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments.Validators.Components;

public interface IDuplicateExperimentName : ICommand
{
    string Name { get; init; }

}
