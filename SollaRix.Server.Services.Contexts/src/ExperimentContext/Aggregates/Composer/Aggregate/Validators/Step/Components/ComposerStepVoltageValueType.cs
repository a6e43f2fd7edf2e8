/*
 * Requires a composer step's VoltageValueType to be non-null, with a rule built through
 * BuildWithError. It does not check which voltage value types are allowed.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components
{
    using SollaRix.Server.Contract;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    using FluentValidation;

    public class ComposerStepVoltageValueType<T> : ValidatorBase<T>
        where T : IComposerStepVoltageValueType
    {
        public ComposerStepVoltageValueType()
        {
            this.RuleFor(item => item.VoltageValueType)
                .NotNull()
                .BuildWithError();
        }
    }
}
