/*
 * Lets any command carrying a composer description string share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components;

public interface IComposerDescription : ICommand
{
    string Description { get; set; }
}
