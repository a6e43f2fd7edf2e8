using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components;

public class SafetyLimits<T> : ValidatorBase<T>
    where T : ISafetyLimits
{
    public SafetyLimits()
    {
        // Null limits fall outside this range check and pass; only given values must lie within
        // plus or minus 10 V after their prefix. A value without a prefix is checked as given.
        Transform(item => item.MaxLimitV12, (item, value) => value.HasValue ? (item.SiPrefixMaxLimitV12 ?? SiPrefixEnum.None).CalculateToBaseSiUnit(value.Value) : value)
            .InclusiveBetween(-10, 10)
            .WithMessage(_ => $"Value must be between -10 V and 10 V")
            .BuildWithError();

        Transform(item => item.MinLimitV12, (item, value) => value.HasValue ? (item.SiPrefixMinLimitV12 ?? SiPrefixEnum.None).CalculateToBaseSiUnit(value.Value) : value)
            .InclusiveBetween(-10, 10)
            .WithMessage(_ => $"Value must be between -10 V and 10 V")
            .BuildWithError();

        // The range is checked in mA after the SI prefix stored beside it; a value without a
        // prefix is checked as given.
        Transform(item => item.LimitI, (item, value) => value.HasValue ? (item.SiPrefixLimitI ?? SiPrefixEnum.Milli).CalculateToOtherSiUnit(SiPrefixEnum.Milli, value.Value) : value)
            .InclusiveBetween(0, 9999)
            .WithMessage(_ => $"Value must be between 0 mA and 9999 mA")
            .BuildWithError();

        RuleFor(item => item.DelayCount)
            .InclusiveBetween(1, 1000)
            .WithMessage(_ => $"Value must be between 1 and 1000")
            .BuildWithError();
    }
}
