/*
 * Checks the composer script validator and the JSON round trip of script contents. Step builds a
 * step whose recording criteria and single limit group are always filled, so each test varies only
 * the step type configuration, the jump target or one field it clears. Script wraps the steps into
 * a composer script content that the validator takes directly.
 */
using FluentValidation;
using SollaRix.Server.Domain.Common.ComposerContents.Validators;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.Json;

namespace SollaRix.Server.Tests.Domain;

public class ComposerValidationTests
{
    /// <summary>
    /// Every step gets the same limit, step_t greater than 10 with two loops; jumpTo is the only
    /// part that varies and stays null when omitted.
    /// </summary>
    private static ComposerStep Step(int number, IStepTypeConfiguration configuration, int? jumpTo = null) => new()
    {
        StepNumber = number,
        TypeConfiguration = configuration,
        StepRecordingCriteria = new ComposerStepRecordingCriteria
        {
            DeltaTimeSeconds = 600, DeltaIMilliAmpere = 1, DeltaV12MilliVolt = 1, DeltaV1RMilliVolt = 1, DeltaV2RMilliVolt = 1
        },
        Limits =
        [
            new ComposerLimitGroup
            {
                Limits = [new ComposerLimit { FieldName = "step_t", Operator = ComposerLimitOperator.GreaterThan, Value = 10 }],
                Then = new ComposerLimitGroupThen { Loops = 2, Step = jumpTo },
            }
        ],
    };

    private static ComposerScriptContent Script(params ComposerStep[] steps) => new() { Steps = steps };

    [Fact]
    public void A_limit_may_only_jump_to_a_step_of_the_same_script()
    {
        var validator = new ComposerContentDtoValidation();

        // A jump to the step's own number 10 stays inside the script; 20 names no step of this
        // single-step script.
        var valid = validator.Validate(Script(Step(10, new StepTypeRestConfiguration(), jumpTo: 10)));
        var invalid = validator.Validate(Script(Step(10, new StepTypeRestConfiguration(), jumpTo: 20)));

        Assert.True(valid.IsValid);
        // The error is matched by a substring of its message, so rewording the message breaks this
        // test.
        Assert.Contains(invalid.Errors, e => e.Severity == Severity.Error && e.ErrorMessage.Contains("next step number 20"));
    }

    [Fact]
    public void Out_of_specification_values_only_warn_while_hard_limits_fail()
    {
        var validator = new ComposerContentDtoValidation();

        // 5000 mV/s produces only warnings, so such a script is flagged but not rejected.
        var fast = validator.Validate(Script(Step(10, new StepTypeVoltageScanConfiguration { SlewRateMilliVoltPerSecond = 5000 })));
        var zero = validator.Validate(Script(Step(10, new StepTypeVoltageScanConfiguration { SlewRateMilliVoltPerSecond = 0 })));
        // 9 V lies above the 8 V ceiling named in the expected message, so it is an error rather
        // than a warning.
        var tooHigh = validator.Validate(Script(Step(10, new StepTypeConstantVoltageConfiguration { Voltage = new VoltageSet { Voltage = 9 } })));

        Assert.NotEmpty(fast.Errors);
        Assert.All(fast.Errors, e => Assert.Equal(Severity.Warning, e.Severity));
        Assert.Contains(zero.Errors, e => e.Severity == Severity.Error && e.ErrorMessage == "Slew-rate must not be 0 mV/s");
        Assert.Contains(tooHigh.Errors, e => e.Severity == Severity.Error && e.ErrorMessage.StartsWith("No value above 8 V"));
    }

    [Fact]
    public void A_step_without_recording_criteria_is_refused_with_a_reason()
    {
        var validator = new ComposerContentDtoValidation();
        var step = Step(10, new StepTypeRestConfiguration());
        // The null-forgiving assignment places null in a non-nullable property to test how the
        // validator reports it.
        step.StepRecordingCriteria = null!;

        var result = validator.Validate(Script(step));

        // EndsWith accepts whatever path prefix the validator puts before the property name.
        Assert.Contains(result.Errors, e => e.Severity == Severity.Error && e.PropertyName.EndsWith("StepRecordingCriteria"));
    }

    [Fact]
    public void Script_contents_keep_their_kind_through_json()
    {
        // Typed as the interface, so the serialized form must record the concrete kind; the GEIS
        // step with a set amplitude selection also checks the nested step configuration.
        IScriptContent content = Script(Step(10, new StepTypeGEISConfiguration { AmplitudeAdaptionSelection = AmplitudeAdaptionSelection.AdaptV1R }));

        var restored = content.SerializeWithApplicationOptions().DeserializeWithApplicationOptions<IScriptContent>();

        var composer = Assert.IsType<ComposerScriptContent>(restored);
        var geis = Assert.IsType<StepTypeGEISConfiguration>(composer.Steps.Single().TypeConfiguration);
        Assert.Equal(AmplitudeAdaptionSelection.AdaptV1R, geis.AmplitudeAdaptionSelection);
        // ToType maps the restored content back to the Composer script type.
        Assert.Equal(ScriptType.Composer, restored.ToType());
    }
}
