/*
 * Validates ChangeLimitCondition commands by taking over the rules of the shared
 * LimitConditionValidator instead of declaring its own.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit
{
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

    public class ChangeLimitConditionValidator : CommandValidator<ChangeLimitCondition>
    {
        public ChangeLimitConditionValidator()
        {
            // Include copies the component's rules into this validator, so a change to
            // LimitConditionValidator also changes what CreateLimitCondition accepts.
            this.Include(new LimitConditionValidator<ChangeLimitCondition>());
        }
    }
}
