/*
 * Reusable rules for IAxisName: the name must be present, not blank and between 1 and 50
 * characters.
 */
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators.Components
{
    public class AxisName<T> : ValidatorBase<T> where T : IAxisName
    {
        public AxisName()
        {
            RuleFor(p => p.AxisName)
                .NotNull()
                .BuildWithError(NotNullErrorCodeMap());

            RuleFor(p => p.AxisName)
                .NotEmpty()
                .BuildWithError(NotEmptyErrorCodeMap());

            // FluentValidation's length check lets null through, so null is caught only by the two
            // rules above. A 51-character name fails here alone.
            RuleFor(p => p.AxisName)
                .Length(1, 50)
                .BuildWithError(LengthErrorCodeMap());
        }
    }
}
