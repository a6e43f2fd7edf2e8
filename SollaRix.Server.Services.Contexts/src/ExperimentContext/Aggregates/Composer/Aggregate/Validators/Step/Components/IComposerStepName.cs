/*
 * Lets any command carrying a step name string share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepName : ICommand
{
    string Name { get; set; }
}
