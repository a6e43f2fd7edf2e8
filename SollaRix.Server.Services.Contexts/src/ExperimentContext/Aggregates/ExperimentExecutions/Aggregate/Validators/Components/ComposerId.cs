/*
 * Reusable rule set for any command exposing IComposerId. It uses one NotEmpty rule where the
 * other id components use two.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components
{
    public class ComposerId<T> : ValidatorBase<T> where T : IComposerId
    {
        public ComposerId()
        {
            // In FluentValidation, NotEmpty fails on null and on the type's default value, so
            // Guid.Empty is rejected.
            RuleFor(item => item.ComposerId).NotEmpty().BuildWithError();
        }
    }
}
