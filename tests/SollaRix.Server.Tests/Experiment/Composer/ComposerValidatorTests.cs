/*
 * Checks composer step validators on their own, and one value check through the full pipeline.
 * ValidateCommand returns whether the command may proceed and leaves its results on the command. A
 * warning marks a value outside the specification; an error marks one outside the hard limit.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;

namespace SollaRix.Server.Tests.Experiment.Composer;

public class ComposerValidatorTests
{
    [Theory]
    [InlineData(500, true, false)]   // in specification
    [InlineData(5000, true, true)]   // allowed, out of specification: a warning only
    [InlineData(0, false, true)]     // below the hard limit
    public void Average_HardLimitRefusesAndSpecificationWarns(int average, bool valid, bool warned)
    {
        var command = new ChangeComposerStepAverage { ComposerStepId = Guid.NewGuid(), Average = average };

        // ValidateCommand also flags the command as validated, so IsValidated is true whether the
        // command passed or not.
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
        // A command is valid exactly when every result is a warning. A single error result makes
        // it invalid.
        Assert.Equal(valid, command.ValidationResult.All(item => item.Severity == ValidationErrorEnumeration.Warning));
        Assert.Equal(warned, command.ValidationResult.Any(item => item.Severity == ValidationErrorEnumeration.Warning));
    }

    [Fact]
    public void StepId_MustBeGiven()
    {
        // No ComposerStepId is set, so an otherwise acceptable average of 10 is still refused.
        var command = new ChangeComposerStepAverage { Average = 10 };

        Assert.False(new ChangeComposerStepAverageValidator().ValidateCommand(command));
    }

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

        // The value arrives as a double because attribute arguments cannot be decimal, and it is
        // cast here. 0.13 with no prefix equals 130 with Milli.
        var result = await kit.SendAsync(new ChangeComposerStepValue { AggregateId = id, VersionNumber = step.VersionNumber, ComposerStepId = stepId, Value = (decimal)value, SiPrefix = prefix },
            new ChangeComposerStepValueValidator());

        // The first case succeeds yet still carries a result code, because a warning alone does
        // not stop the command.
        Assert.Equal(successful, result.IsSuccessful);
        Assert.Contains(result.ValidationResults, item => item.ErrorCode == code);
    }
}
