/*
 * Requires a composer step's Value to be non-null. It sets no range or other limit on Value.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepValue<T> : ValidatorBase<T>
        where T : IComposerStepValue
    {
        public ComposerStepValue()
        {
            this.RuleFor(item => item.Value)
                .NotNull()
                .BuildWithError();
        }
    }
}
