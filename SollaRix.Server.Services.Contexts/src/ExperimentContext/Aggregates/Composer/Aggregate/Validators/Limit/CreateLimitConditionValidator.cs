/*
 * Validates CreateLimitCondition commands by taking over the rules of the shared
 * LimitConditionValidator instead of declaring its own.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit
{
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

    public class CreateLimitConditionValidator : CommandValidator<CreateLimitCondition>
    {
        public CreateLimitConditionValidator()
        {
            // ChangeLimitConditionValidator includes the same component, so both commands are held
            // to identical condition rules.
            this.Include(new LimitConditionValidator<CreateLimitCondition>());
        }
    }
}
