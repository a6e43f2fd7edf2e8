/*
 * Reusable rules for IAxisUnit: the unit may be empty but not null, and is at most 50 characters.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class AxisUnit<T> : ValidatorBase<T> where T : IAxisUnit
    {
        public AxisUnit()
        {
            RuleFor(p => p.AxisUnit)
                .NotNull()
                .BuildWithError(NotNullErrorCodeMap());

            // A minimum of 0 lets "" pass, while 51 characters fails.
            RuleFor(p => p.AxisUnit)
                .Length(0, 50)
                .BuildWithError(LengthErrorCodeMap());
        }
    }
}
