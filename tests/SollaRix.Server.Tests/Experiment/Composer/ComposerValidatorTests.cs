/*
 * Checks the composer command validators against their limits. ValidateCommand returns whether a
 * command is valid and fills the command's ValidationResult. Results of Warning severity mark
 * values that are allowed but outside specification, while other results refuse the command. Step
 * value checks go through the test kit on a real composer step, so the aggregate takes part in the
 * result. The safety limit checks run directly on ChangeSafetyLimits and on the create commands of
 * two sagas, and they scale each value by its SI prefix before comparing.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;

namespace SollaRix.Server.Tests.Experiment.Composer;

public class ComposerValidatorTests
{
    /// <summary>
    /// Each row gives the average, whether the command passes, and whether a warning is expected.
    /// 5000 passes with a warning, while 0 is refused and also yields a warning-severity result.
    /// </summary>
    [Theory]
    [InlineData(500, true, false)]   // in specification
    [InlineData(5000, true, true)]   // allowed, out of specification: a warning only
    [InlineData(0, false, true)]     // below the hard limit
    public void Average_HardLimitRefusesAndSpecificationWarns(int average, bool valid, bool warned)
    {
        var command = new ChangeComposerStepAverage { ComposerStepId = Guid.NewGuid(), Average = average };

        // ValidateCommand returns validity and also marks the command as validated, whatever the
        // outcome.
        Assert.Equal(valid, new ChangeComposerStepAverageValidator().ValidateCommand(command));
        Assert.True(command.IsValidated);
        Assert.Equal(warned, command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Warning));
    }

    [Theory]
    [InlineData(10, true, false)]    // in specification
    [InlineData(5, true, true)]      // allowed, out of specification: a warning only
    [InlineData(1001, false, true)]  // above the hard limit
    public void OrderMagnitude_OtherThanTwoOrTenIsWarnedAndAboveThousandRefused(int magnitude, bool valid, bool warned)
    {
        var command = new ChangeComposerStepOrderMagnitude { ComposerStepId = Guid.NewGuid(), OrderMagnitude = magnitude };

        Assert.Equal(valid, new ChangeComposerStepOrderMagnitudeValidator().ValidateCommand(command));
        // A command is valid exactly when every result it gathered is a warning. Any other
        // severity means it is refused.
        Assert.Equal(valid, command.ValidationResult.All(item => item.Severity == ValidationErrorEnumeration.Warning));
        Assert.Equal(warned, command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Warning));
    }

    [Fact]
    public void StepId_MustBeGiven()
    {
        // No ComposerStepId is set, so it keeps the empty Guid, and the command is refused even
        // with an accepted average.
        var command = new ChangeComposerStepAverage { Average = 10 };

        Assert.False(new ChangeComposerStepAverageValidator().ValidateCommand(command));
    }

    /// <summary>
    /// The value is scaled by its prefix into milliamperes. 110 with Milli is 110 mA, which passes
    /// but warns with ComposerAggregate_23. 0.13 with None is 130 mA, which is refused with
    /// ComposerAggregate_12.
    /// </summary>
    [Theory]
    [InlineData(110, SiPrefixEnum.Milli, true, "ComposerAggregate_23")]   // inside ±120 mA, outside the ±100 mA specification
    [InlineData(0.13, SiPrefixEnum.None, false, "ComposerAggregate_12")]  // 130 mA: above the hard limit
    public async Task StepValue_OfAGalvanostaticStepIsCheckedInMilliampere(double value, SiPrefixEnum prefix, bool successful, string code)
    {
        await using var kit = await ExperimentTestKit.StartAsync();
        var (id, version) = await ComposerCommandTests.CreateComposerAsync(kit);
        var stepId = Guid.NewGuid();
        var step = await kit.SendAsync(new CreateComposerStep { AggregateId = id, VersionNumber = version, ComposerStepId = stepId, StepType = ComposerStepTypeEnum.ConstantCurrent },
            new CreateComposerStepValidator());

        // The theory passes a double because attribute arguments cannot be decimal. It is cast
        // here to the command's decimal Value.
        var result = await kit.SendAsync(new ChangeComposerStepValue { AggregateId = id, VersionNumber = step.VersionNumber, ComposerStepId = stepId, Value = (decimal)value, SiPrefix = prefix },
            new ChangeComposerStepValueValidator());

        Assert.Equal(successful, result.IsSuccessful);
        Assert.Contains(result.ValidationResults, item => item.ErrorCode == code);
    }

    /// <summary>
    /// Voltage is compared in volts and current in milliamperes. 5 kV is 5000 V, which is refused.
    /// 4200 mV is 4.2 V and passes with 100 mA. 50 A is 50000 mA, which is refused even though 4.2
    /// V is accepted.
    /// </summary>
    [Theory]
    [InlineData(5, SiPrefixEnum.Kilo, 100, SiPrefixEnum.Milli, false)]   // 5 kV
    [InlineData(4200, SiPrefixEnum.Milli, 100, SiPrefixEnum.Milli, true)] // 4.2 V
    [InlineData(4.2, SiPrefixEnum.None, 50, SiPrefixEnum.None, false)]    // 50 A
    public void SafetyLimits_AreCheckedInVoltAndMilliampereWithTheirPrefix(double maxV12, SiPrefixEnum maxPrefix, double limitI, SiPrefixEnum limitPrefix, bool valid)
    {
        var command = new ChangeSafetyLimits
        {
            AggregateId = Guid.NewGuid(), MaxLimitV12 = (decimal)maxV12, SiPrefixMaxLimitV12 = maxPrefix, MinLimitV12 = 2.5m,
            SiPrefixMinLimitV12 = SiPrefixEnum.None, LimitI = (decimal)limitI, SiPrefixLimitI = limitPrefix, DelayCount = 3
        };

        Assert.Equal(valid, new ChangeSafetyLimitsValidator().ValidateCommand(command));
    }

    [Fact]
    public void SafetyLimits_OfANewComposerAreCheckedWithTheirPrefix()
    {
        // Both saga create commands carry 5 with the Kilo prefix, which is 5000 V, so each must be
        // invalid.
        var composer = new CreateComposer { MaxLimitV12 = 5, SiPrefixMaxLimitV12 = SiPrefixEnum.Kilo, DelayCount = 3 };
        var experimentComposer = new CreateComposerInExperiment { MaxLimitV12 = 5, SiPrefixMaxLimitV12 = SiPrefixEnum.Kilo, DelayCount = 3 };

        // Both validator types are named in full because each saga namespace has its own
        // Components.SafetyLimits.
        Assert.False(new SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga.Validators.Components
            .SafetyLimits<CreateComposer>().Validate(composer).IsValid);
        Assert.False(new SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments.Validators.Components
            .SafetyLimits<CreateComposerInExperiment>().Validate(experimentComposer).IsValid);
    }
}
