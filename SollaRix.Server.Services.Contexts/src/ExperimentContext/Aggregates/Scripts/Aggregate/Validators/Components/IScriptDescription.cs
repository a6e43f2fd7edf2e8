/*
 * Exposes a read-write script Description string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IScriptDescription : ICommand
{
    string Description { get; set; }
}
