/*
 * Holds a controller's live runtime view and updates it in place from patches. ApplyPatch hands
 * every patch to four handlers. Each handler tests the patch's runtime type and returns unless it
 * matches, then looks up its target inside State and overwrites fields there. A missing target is
 * skipped silently, and so is a null State, list or embedded computer.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record RuntimeControllerStateDto : IPatchable, IServerDto
{
    public Guid Id { get; init; }
    public ControllerStateDto State { get; set; }
    public ControllerSettingsDto Settings { get; set; }
    public ConnectionStateDto Connection { get; set; }
    public RuntimeControllerSubscriptionDto[] Subscriptions { get; set; }
    public CalculatedControllerValuesDto CalculatedControllerValuesDto { get; set; }

    /// <summary>
    /// Dispatch works only by type tests, so a patch of any other type changes nothing and raises
    /// no error.
    /// </summary>
    public void ApplyPatch(IPatch patch)
    {
        HandleTemperature(patch);
        HandleUtil(patch);
        HandleMultiMeter(patch);
        HandleChannelUtilization(patch);
    }

    private void HandleChannelUtilization(IPatch patch)
    {
        if (patch is not ControllerChannelUtilizationPatchDto utPatch) return;
        // Channels are matched by Id and only the first match is updated, so an unknown ChannelId
        // does nothing.
        var channel= State?.Channels?.FirstOrDefault(i => i.Id == utPatch.ChannelId);
        if (channel != null)
        {
            // Each figure falls back to 0 when Values is null, so a patch without Values clears
            // the counters instead of keeping the old ones.
            channel.RxAvg = utPatch.Values?.RxAvg ??0;
            channel.TxAvg =utPatch.Values?.TxAvg ?? 0;
            channel.RxSum =utPatch.Values?.RxSum ?? 0;
            channel.TxSum= utPatch.Values?.TxSum ?? 0;

        }
    }

    private void HandleTemperature(IPatch patch)
    {
        if (patch is not TemperaturePatchDto temperaturePatchDto) return;

        // Only Temperature is written, so SetPointTemperature and the name stay as they were.
        var temperature = State?.TemperatureControllers?.FirstOrDefault(i =>
            i.TemperatureControllerId == temperaturePatchDto.TemperatureControllerId);
        if (temperature != null)
        {
            temperature.Temperature = temperaturePatchDto.Temperature;
        }
    }

    private void HandleUtil(IPatch patch)
    {
        if (patch is not ControllerUtilizationPatchDto utilPatch) return;

        var embeddedComputer = State?.EmbeddedComputer;
        if (embeddedComputer != null)
        {
            // The patch's Values replaces the whole utilization value, null included, rather than
            // being merged field by field.
            embeddedComputer.Utilization = utilPatch.Values;
        }
    }
    private void HandleMultiMeter(IPatch patch)
    {
        if (patch is not MultimeterPatchDto multi) return;

        var channel = State?.Channels?.FirstOrDefault(i => i.Id == multi.ChannelId);
        if (channel != null)
        {
            channel.MultiMeter = multi.Values;
        }
    }
}
