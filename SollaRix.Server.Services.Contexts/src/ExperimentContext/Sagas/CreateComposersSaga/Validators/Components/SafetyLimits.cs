using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components;

public class SafetyLimits<T> : ValidatorBase<T>
    where T : ISafetyLimits
{
    public SafetyLimits()
    {
        // Null limits fall outside this range check and pass; only given values must lie within
        // plus or minus 10 V.
        RuleFor(item => item.MaxLimitV12)
            .InclusiveBetween(-10, 10)
            .WithMessage(_ => $"Value must be between -10 V and 10 V")
            .BuildWithError();

        RuleFor(item => item.MinLimitV12)
            .InclusiveBetween(-10, 10)
            .WithMessage(_ => $"Value must be between -10 V and 10 V")
            .BuildWithError();

        // The range is checked on the raw number; the SI prefix stored beside it is not applied
        // here.
        RuleFor(item => item.LimitI)
            .InclusiveBetween(0, 9999)
            .WithMessage(_ => $"Value must be between 0 mA and 9999 mA")
            .BuildWithError();

        RuleFor(item => item.DelayCount)
            .InclusiveBetween(1, 1000)
            .WithMessage(_ => $"Value must be between 1 and 1000")
            .BuildWithError();
    }
}
