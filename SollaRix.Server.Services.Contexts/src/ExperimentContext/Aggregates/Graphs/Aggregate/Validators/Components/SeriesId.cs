/*
 * Reusable rules for ISeriesId commands: the id must not be null or Guid.Empty.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class SeriesId<T> : ValidatorBase<T> where T : ISeriesId
    {
        public SeriesId()
        {

            RuleFor(p => p.SeriesId)
                    .NotNull()
                    .BuildWithError(NotNullErrorCodeMap());

            // Guid.Empty is rejected with the null-or-empty error code map, so a series id left
            // unset cannot pass.
            RuleFor(p => p.SeriesId)
                    .NotEqual(default(Guid))
                    .BuildWithError(IsNullOrEmptyErrorCodeMap());
        }
    }
}
