/*
 * Lets any command carrying a composer name string share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

public interface IComposerName : ICommand
{
    string Name { get; set; }
}
