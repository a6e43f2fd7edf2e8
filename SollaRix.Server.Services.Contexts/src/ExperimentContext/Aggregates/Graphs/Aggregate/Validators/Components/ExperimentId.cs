/*
 * Reusable rules for any IExperimentId command: the id must not be null or Guid.Empty.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class ExperimentId<T> : ValidatorBase<T> where T : IExperimentId
    {
        public ExperimentId()
        {

            RuleFor(p => p.ExperimentId)
                    .NotNull()
                    .BuildWithError(NotNullErrorCodeMap());

            // Rejects Guid.Empty, the value an id left unset takes, and reports it with the
            // null-or-empty error code map.
            RuleFor(p => p.ExperimentId)
                  .NotEqual(default(Guid))
                  .BuildWithError(IsNullOrEmptyErrorCodeMap());
        }
    }
}
