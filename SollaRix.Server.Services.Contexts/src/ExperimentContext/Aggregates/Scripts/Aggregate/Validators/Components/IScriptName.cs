/*
 * Exposes a read-write script Name string on commands implementing this interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate.Validators.Components;

public interface IScriptName : ICommand
{
    string Name { get; set; }
}
