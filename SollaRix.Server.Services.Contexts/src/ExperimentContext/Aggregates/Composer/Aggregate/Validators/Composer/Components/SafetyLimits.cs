using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer.Components
{
    public class SafetyLimits<T> : ValidatorBase<T> where T : ISafetyLimits
    {
        public SafetyLimits()
        {
            // Both voltage bounds are checked separately in volts after their prefix, each inclusive
            // from -10 to 10; no rule here requires the maximum to be at least the minimum. A value
            // without a prefix is checked as given.
            Transform(item => item.MaxLimitV12, (item, value) => value.HasValue ? (item.SiPrefixMaxLimitV12 ?? SiPrefixEnum.None).CalculateToBaseSiUnit(value.Value) : value).InclusiveBetween(-10m, 10m).WithMessage(_ => "Value must be between -10 V and 10 V").BuildWithError();
            Transform(item => item.MinLimitV12, (item, value) => value.HasValue ? (item.SiPrefixMinLimitV12 ?? SiPrefixEnum.None).CalculateToBaseSiUnit(value.Value) : value).InclusiveBetween(-10m, 10m).WithMessage(_ => "Value must be between -10 V and 10 V").BuildWithError();
            // Current is checked in mA after its prefix and inclusive, so 0 and 9999 mA pass.
            Transform(item => item.LimitI, (item, value) => value.HasValue ? (item.SiPrefixLimitI ?? SiPrefixEnum.Milli).CalculateToOtherSiUnit(SiPrefixEnum.Milli, value.Value) : value).InclusiveBetween(0m, 9999m).WithMessage(_ => "Value must be between 0 mA and 9999 mA").BuildWithError();
            // DelayCount is an integer range, so zero fails.
            RuleFor(item => item.DelayCount).InclusiveBetween(1, 1000).WithMessage(_ => "Value must be between 1 and 1000").BuildWithError();
        }
    }
}
