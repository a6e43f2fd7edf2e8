using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components
{
    public class SafetyLimits<T> : ValidatorBase<T> where T : ISafetyLimits
    {
        public SafetyLimits()
        {
            // Both voltage bounds are checked separately, each inclusive from -10 to 10; no rule
            // here requires the maximum to be at least the minimum.
            RuleFor(item => item.MaxLimitV12).InclusiveBetween(-10m, 10m).WithMessage(_ => "Value must be between -10 V and 10 V").BuildWithError();
            RuleFor(item => item.MinLimitV12).InclusiveBetween(-10m, 10m).WithMessage(_ => "Value must be between -10 V and 10 V").BuildWithError();
            // Current is in mA and inclusive, so 0 and 9999 pass.
            RuleFor(item => item.LimitI).InclusiveBetween(0m, 9999m).WithMessage(_ => "Value must be between 0 mA and 9999 mA").BuildWithError();
            // DelayCount is an integer range, so zero fails.
            RuleFor(item => item.DelayCount).InclusiveBetween(1, 1000).WithMessage(_ => "Value must be between 1 and 1000").BuildWithError();
        }
    }
}
