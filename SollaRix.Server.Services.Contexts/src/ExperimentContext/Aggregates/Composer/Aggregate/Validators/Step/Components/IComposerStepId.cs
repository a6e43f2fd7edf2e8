/*
 * Lets any command carrying a composer step Guid share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepId : ICommand
{
	public Guid ComposerStepId { get; set; }
}
