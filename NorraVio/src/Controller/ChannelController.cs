/*
 * Exposes HTTP POST endpoints under api/connections that turn requests about channels into
 * messages for a single ControllerActor. StartScript reads the uploaded script file as text, wraps
 * it with the form fields in a StartScriptCommand, and waits for the actor's CreateWorkResult.
 * Reset also waits for a reply, while the other endpoints forward their message with TellAsync and
 * return Ok once that call completes. StartScriptRequest is bound from the same form as the file,
 * and ScriptExecutionIdBinder rebuilds its ScriptExecutionId from the separate Id and Attempt form
 * fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading.Tasks;
using NorraVio.Core.Actors;
using NorraVio.Core.Message;
using NorraVio.Device;
using NorraVio.Device.Commands;
using NorraVio.Device.Messages.Messages;
using NorraVio.Scripts.Work;
using NorraVio.Server;
using NorraVio.Worker.Work.Base;
using LiteDB;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Logging;

namespace NorraVio.Controller;

[Route("api/connections")]
public class ChannelController : Microsoft.AspNetCore.Mvc.Controller
{
    public ChannelController(ILogger<ChannelController> logger,
        ControllerActor controller)
    {
        _logger = logger;
        _controller = controller;
    }
    private readonly ControllerActor _controller;

    private readonly ILogger<ChannelController> _logger;

    [HttpPost("{channelId:guid}/startscript")]
    public async Task<IActionResult> StartScript(Guid channelId,
        [Required] StartScriptRequest request,
        [Required] IFormFile file)
    {
        _logger.LogInformation("{ChannelId}->New Script received", channelId);

        var script = string.Empty;

        // ScriptId is nullable, so this check rejects both a missing value and Guid.Empty. The
        // exception leaves the action unhandled instead of returning a validation result, and it
        // makes the later ScriptId.Value safe to read.
        if (request.ScriptId is null || request.ScriptId == Guid.Empty)
        {
            throw new ArgumentException("Script Id is required!");
        }
        
        // A zero-length upload leaves script as the empty string, and the command is still built
        // and sent with it.
        if (file.Length > 0)
        {
            using var reader = new StreamReader(file.OpenReadStream());
            script = await reader.ReadToEndAsync().ConfigureAwait(false);
        }

        var command = new StartScriptCommand(
            channelId,
            new ScriptWorkConfiguration(
                script,
                request.ScriptExecutionId,

                request.ExperimentId,
                request.ExperimentName,
                request.CellGroupId,
                request.CellGroupName,
                request.ScriptId.Value,
                request.ScriptName,
                request.TemperatureControllerId,
                request.TemperatureControllerName,
                ToStartTemperature(request.TemperatureControllerStartTemperature)
            )
        );

        try
        {
            // The CreateWorkResult is discarded. Only success or failure matters here, and a
            // failure is logged and then rethrown with its original stack so the caller still sees
            // the error.
            await _controller
                .AskAsync<StartScriptCommand, CreateWorkResult>(command)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception starting script");
            throw;
        }

        return Ok();
    }

    /// <summary>
    /// Maps the request's optional start temperature onto the work configuration type. Null means
    /// no start temperature and stays null, so StartScript can pass the value through without its
    /// own check.
    /// </summary>
    private ScriptWorkConfigurationStartTemperature? ToStartTemperature(StartScriptRequestStartTemperature? startTemperature)
    {
        if (startTemperature == null)
        {
            return null;
        }
        return new ScriptWorkConfigurationStartTemperature(startTemperature.StartTemperature, startTemperature.WaitInMinutes);
    }

    [HttpPost("{channelId:guid}/reset")]
    public async Task<IActionResult> Reset(Guid channelId)
    {
        // ResetChannelCommand takes an array of channel ids, so the single route id is wrapped in
        // a one-element array. The bool reply is awaited but ignored.
        await _controller.AskAsync<ResetChannelCommand, bool>(
            new ResetChannelCommand
            {
                ChannelIds = new[] { channelId }
            }).ConfigureAwait(false);

        return Ok();
    }

    [HttpPost("{channelId:guid}/changecelltag")]
    public async Task<IActionResult> WriteCellId(Guid channelId, string tag)
    {
        _logger.LogInformation("{ChannelId}->Write CellId received", channelId);

        // TellAsync gives no result back, so Ok here means only that the message was handed to the
        // actor.
        await _controller.TellAsync(new ManuallyAssignCellInformation(channelId, tag)).ConfigureAwait(false);

        return Ok();
    }

    [HttpPost("{channelId:guid}/writecellcalibration")]
    public async Task<IActionResult> WriteCellCalibration(Guid channelId, string calibration)
    {
        await _controller.TellAsync(new WriteCellCalibration(channelId, calibration)).ConfigureAwait(false);

        return Ok();
    }

    [HttpPost("{channelId:guid}/writeeprom")]
    public async Task<IActionResult> WriteEprom(Guid channelId, string eprom)
    {
        await _controller.TellAsync(new WriteCellEeprom(channelId, eprom)).ConfigureAwait(false);
        return Ok();
    }

    [HttpPost("{channelId:guid}/changetemperature")]
    public async Task<IActionResult> ChangeTemperature([FromRoute] Guid channelId,
        [FromBody] SetChamberTemperatureMessageBody messageBody)
    {
        // MaximumSlope may be null, and it is passed on unchanged together with the set-point
        // temperature.
        await _controller.TellAsync(new SetTemperatureControllerSetPointTemperature(
            channelId,
            messageBody.Temperature,
            messageBody.MaximumSlope)
        ).ConfigureAwait(false);
        return Ok();
    }

    [HttpPost("{channelId:guid}/assignchamber")]
    public async Task<IActionResult> AssignChannel([FromRoute] Guid channelId,
        [FromBody] ManuallyAssignTemperatureControllerToChannel message)
    {
        // The body message is forwarded exactly as bound. The route channelId is not copied into
        // it.
        await _controller.TellAsync(message).ConfigureAwait(false);

        return Ok();
    }

    [HttpPost("luacommand")]
    public async Task<IActionResult> ExecuteLuaCommand([FromBody] ExecuteLuaMessageBody messageBody)
    {
        // The target channels come from the body's ChannelIds, so one request can address several
        // channels and no channel id appears in the route.
        await _controller.TellAsync(new ExecuteLuaCommand(messageBody.ChannelIds, messageBody.Script))
            .ConfigureAwait(false);

        return Ok();
    }
}

/// <summary>
/// There is no FromBody attribute, so these fields are bound from the multipart form that also
/// carries the file. A missing TemperatureControllerStartTemperature stays null and means no start
/// temperature.
/// </summary>
public record StartScriptRequest(
    [ModelBinder(typeof(ScriptExecutionIdBinder))] ScriptExecutionId ScriptExecutionId,
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName,
    [Required] Guid? ScriptId,
    string? ScriptName,
    Guid? TemperatureControllerId,
    string? TemperatureControllerName,
    StartScriptRequestStartTemperature? TemperatureControllerStartTemperature);

public record StartScriptRequestStartTemperature(double StartTemperature, double WaitInMinutes);

public sealed record SetChamberTemperatureMessageBody(double Temperature, double? MaximumSlope);

/// <summary>
/// Binds ScriptExecutionId.Id and ScriptExecutionId.Attempt of a form; model binding sets no
/// properties of a struct.
/// </summary>
public sealed class ScriptExecutionIdBinder : IModelBinder
{
    /// <summary>
    /// For example, the fields ScriptExecutionId.Id=&lt;guid&gt; and ScriptExecutionId.Attempt=2
    /// give attempt 2, and a missing or non-numeric Attempt gives 0. If Id does not parse as a
    /// Guid, Result is left unset, so binding does not succeed.
    /// </summary>
    public Task BindModelAsync(ModelBindingContext bindingContext)
    {
        var id = bindingContext.ValueProvider.GetValue(bindingContext.ModelName + ".Id").FirstValue;
        var attempt = bindingContext.ValueProvider.GetValue(bindingContext.ModelName + ".Attempt").FirstValue;
        if (Guid.TryParse(id, out var guid))
        {
            bindingContext.Result = ModelBindingResult.Success(new ScriptExecutionId(guid, int.TryParse(attempt, out var a) ? a : 0));
        }

        return Task.CompletedTask;
    }
}
