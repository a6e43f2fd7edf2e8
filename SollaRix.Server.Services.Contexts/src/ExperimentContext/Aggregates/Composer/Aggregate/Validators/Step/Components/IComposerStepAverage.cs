/*
 * Exposes a bare decimal average with no prefix, unlike the prefixed step fields.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepAverage : ICommand
{
	decimal Average { get; set; }
}
