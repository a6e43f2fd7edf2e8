/*
 * Validates CreateLimit commands only through the shared LimitValidator component, which
 * ChangeLimitValidator also includes.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit
{
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

    public class CreateLimitValidator : CommandValidator<CreateLimit>
    {
        public CreateLimitValidator()
        {
            // Any rule added to LimitValidator reaches this command and ChangeLimit alike, because
            // neither declares rules of its own.
            this.Include(new LimitValidator<CreateLimit>());
        }
    }
}
