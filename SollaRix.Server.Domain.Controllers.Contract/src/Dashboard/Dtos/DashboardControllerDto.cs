/*
 * Holds a controller's dashboard state, settings and connection, and updates that state in place
 * from incoming patches. ApplyPatch hands every patch to three handlers in turn. Each handler
 * returns at once unless the patch is its own concrete type. The matching handler finds its target
 * inside State and overwrites one value there.
 */
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dtos.Patches;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

public record DashboardControllerDto : IPatchable, IServerDto
{
    public Guid Id { get; init; }

    public DashboardControllerStateDto? State { get; set; }
    public ControllerSettingsDto? Settings { get; set; }
    public ConnectionStateDto? Connection { get; set; }

    public void ApplyPatch(IPatch patch)
    {
        HandleTemperaturePatch(patch);

        HandleHardwareUtilization(patch);

        HandleMultiMeter(patch);
    }

    private void HandleTemperaturePatch(IPatch patch)
    {
        if (patch is not TemperaturePatchDto temperaturePatchDto) return;

        var temperatureController =
            State?.TemperatureControllers?.FirstOrDefault(i =>
                i.TemperatureControllerId == temperaturePatchDto.TemperatureControllerId);

        // A null State, a missing list or an unknown controller id drops the patch silently, and
        // no entry is added.
        if (temperatureController is not null)
            temperatureController.Temperature = temperaturePatchDto.Temperature;
    }

    private void HandleHardwareUtilization(IPatch patch)
    {
        if (patch is not ControllerUtilizationPatchDto controllerUtilizationPatchDto) return;

        var embeddedComputer = State?.EmbeddedComputer;

        if (embeddedComputer is not null) embeddedComputer.Utilization = controllerUtilizationPatchDto.Values;
    }

    private void HandleMultiMeter(IPatch patch)
    {
        if (patch is not MultimeterPatchDto multi) return;

        // Channels are matched by Id against the patch's ChannelId, and the whole MultiMeter value
        // is replaced rather than merged.
        var channel = State?.Channels?.FirstOrDefault(i => i.Id == multi.ChannelId);

        if (channel is not null) channel.MultiMeter = multi.Values;
    }
}
