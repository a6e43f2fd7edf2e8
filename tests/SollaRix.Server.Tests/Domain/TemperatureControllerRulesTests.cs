/*
 * Checks set-point rules at two levels: IsTemperatureOk on the script settings DTO, and the
 * set-point command validator. The validator is given a script and the queued requests through a
 * dynamic validation context. Values outside the hard limits of -70 to 180 are refused as errors,
 * while values outside the specified range of -40 to 150 only draw warnings.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime;
using SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllers.Requests;
using SollaRix.Server.Domain.Chambers.Contract.TemperatureControllerScripts;
using SollaRix.Server.Domain.Chambers.Models;

namespace SollaRix.Server.Tests.Domain;

public class TemperatureControllerRulesTests
{
    /// <summary>
    /// These limits match the DTO in the first test, so both tests judge 160, 200 and -50 against
    /// the same ranges.
    /// </summary>
    private static TemperatureControlScript Script() => new()
    {
        Name = "Chamber",
        Description = "",
        Lua = "",
        Settings = new TemperatureControllerScriptSettings
        {
            MinTemperature = -70, MaxTemperature = 180, MinSpecifiedTemperature = -40, MaxSpecifiedTemperature = 150
        },
    };

    [Fact]
    public void Set_points_outside_the_limits_are_refused_and_outside_the_specification_warned()
    {
        var settings = new TemperatureControllerScriptSettingsDto
        {
            MinTemperature = -70, MaxTemperature = 180, MinSpecifiedTemperature = -40, MaxSpecifiedTemperature = 150
        };

        // IsTemperatureOk returns null for an acceptable value, and otherwise a result whose
        // isWarning separates a warning from a refusal. 200 exceeds the maximum of 180, so
        // isWarning is false.
        Assert.Equal(false, settings.IsTemperatureOk(200, "Chamber")?.isWarning);
        // 160 and -50 lie within -70..180 but outside -40..150, so they only warn.
        Assert.Equal(true, settings.IsTemperatureOk(160, "Chamber")?.isWarning);
        Assert.Equal(true, settings.IsTemperatureOk(-50, "Chamber")?.isWarning);
        Assert.Null(settings.IsTemperatureOk(25, "Chamber"));
        // Without specified limits only the hard limits count.
        settings.MaxSpecifiedTemperature = null;
        // With MaxSpecifiedTemperature null, 160 no longer exceeds any specified limit and passes.
        Assert.Null(settings.IsTemperatureOk(160, "Chamber"));
    }

    [Fact]
    public async Task A_set_point_is_rejected_while_requests_are_queued_or_when_out_of_range()
    {
        var validator = new TemperatureControllerSetTemperatureSetPointCommandValidator();
        // 160 lies within the hard limits but above the specified maximum of 150.
        var command = new TemperatureControllerSetTemperatureSetPointCommand { TemperatureControllerId = Guid.NewGuid(), SetPointTemperature = 160 };
        var queued = new QueuedTemperatureRequest
        {
            TemperatureControllerId = command.TemperatureControllerId, ExperimentId = Guid.NewGuid(), ExperimentName = "E",
            TestCellId = Guid.NewGuid(), TestCellTag = "A1", ScriptExecutionId = Guid.NewGuid(), SetPointTemperature = 20
        };

        var outOfSpec = await validator.ValidateAsync(command, DynamicValidationContext.FromEntities(Script(), Array.Empty<QueuedTemperatureRequest>()));
        // A queued request for the same controller id makes the validator refuse this set point.
        var busy = await validator.ValidateAsync(command, DynamicValidationContext.FromEntities(Script(), new[] { queued }));
        // The same command object is reused; the first two results are already complete, so
        // changing it here does not affect them.
        command.SetPointTemperature = 200;
        var tooHot = await validator.ValidateAsync(command, DynamicValidationContext.FromEntities(Script(), Array.Empty<QueuedTemperatureRequest>()));

        Assert.All(outOfSpec.Errors, e => Assert.Equal(FluentValidation.Severity.Warning, e.Severity));
        // For 160 with an empty queue there is exactly one entry, the out-of-spec warning, and no
        // error.
        Assert.Single(outOfSpec.Errors);
        Assert.Contains(busy.Errors, e => e.Severity == FluentValidation.Severity.Error && e.ErrorMessage.Contains("queue"));
        Assert.Contains(tooHot.Errors, e => e.Severity == FluentValidation.Severity.Error && e.ErrorMessage.Contains("between -70 and 180"));
    }
}
