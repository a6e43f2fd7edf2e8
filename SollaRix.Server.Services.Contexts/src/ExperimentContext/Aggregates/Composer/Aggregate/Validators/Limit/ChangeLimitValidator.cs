/*
 * Validates ChangeLimit commands only through the shared LimitValidator component, which
 * CreateLimitValidator also includes.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit
{
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

    public class ChangeLimitValidator : CommandValidator<ChangeLimit>
    {
        public ChangeLimitValidator()
        {
            // The component is built with ChangeLimit as its type argument, so its rules read this
            // command's properties.
            this.Include(new LimitValidator<ChangeLimit>());
        }
    }
}
