/*
 * Component command shape exposing a module path as a plain string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Aggregate.Validators.Components;

public interface IModulePath : ICommand
{
    public string ModulePath { get; set; }
}
