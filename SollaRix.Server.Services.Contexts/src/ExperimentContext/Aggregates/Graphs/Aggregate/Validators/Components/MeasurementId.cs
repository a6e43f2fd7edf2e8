/*
 * Reusable rules for IMeasurementId commands: the id must not be null or Guid.Empty.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class MeasurementId<T> : ValidatorBase<T> where T : IMeasurementId
    {
        public MeasurementId()
        {

            RuleFor(p => p.MeasurementId)
                    .NotNull()
                    .BuildWithError(NotNullErrorCodeMap());

            // Guid.Empty fails and is reported with the null-or-empty code map.
            RuleFor(p => p.MeasurementId)
                    .NotEqual(default(Guid))
                    .BuildWithError(IsNullOrEmptyErrorCodeMap());
        }
    }
}
