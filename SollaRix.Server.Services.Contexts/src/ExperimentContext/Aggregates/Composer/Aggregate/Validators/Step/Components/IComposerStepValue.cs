/*
 * Exposes a bare decimal value. Its prefix is not part of this contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;

public interface IComposerStepValue : ICommand
{
    decimal Value { get; set; }
}
