/*
 * Maps controller runtime state and channel state to the DTOs sent to clients, and translates two
 * different TesterType enums into TesterTypeDto. The channel mappings pair channel fields with the
 * owning controller's settings id and name and with its state's tester type. Because they depend
 * on the domain ToDto below, they fail the same way it does.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;
using SollaRix.Server.Utils.Server.Extensions;
using NorraVio.Device.Messages;
using NorraVio.Device.Messages.Controllers;
using TesterType = SollaRix.Server.Domain.Common.Contract.Controllers.TesterType;

namespace SollaRix.Server.Domain.Controller.Other;

public static class ControllerDtoExtensions
{
    public static ChannelReferenceDto ToReferenceDto(this ChannelDto stateChannel, RuntimeController runtimeController)
    {
        // A channel without a board gets empty strings for board id and serial number. One without
        // a temperature controller leaves TemperatureController null despite the null-forgiving
        // operator.
        return new ChannelReferenceDto { ControllerType = runtimeController.State.TesterType.ToDto(), ControllerId = runtimeController.ControllerSettings.Id, ControllerName = runtimeController.ControllerSettings.Name, ChannelId = stateChannel.Id, ChannelName = stateChannel.Name,
            ChannelBoardId = stateChannel.Board?.Id ?? string.Empty,
            ChannelBoardSerialNumber = stateChannel.Board?.SerialNumber ?? string.Empty,
            TemperatureController = stateChannel.TemperatureController?.ToReferenceDto()! };
    }

    public static UnassignedChannelWithCellResultDto ToUnassignedChannelDto(this ChannelDto stateChannel, RuntimeController runtimeController)
    {
        // Carries only the channel id and name plus the controller type, id and name, with no
        // board or temperature data.
        return new UnassignedChannelWithCellResultDto(stateChannel.Id, stateChannel.Name, runtimeController.State.TesterType.ToDto(), runtimeController.ControllerSettings.Id, runtimeController.ControllerSettings.Name);
    }


    public static TemperatureControllerInChannelReferenceDto ToReferenceDto(this TemperatureControllerInChannelStateDto temperatureController)
    {
        return new TemperatureControllerInChannelReferenceDto(temperatureController.TemperatureControllerId, temperatureController.TemperatureControllerName, temperatureController.IsFixed);
    }

    public static TesterTypeDto ToDto(this TesterType type)
    {
        // Any domain tester type not listed here, including one added later, throws
        // NotSupportedException, so the channel mappings above throw too.
        return type switch
        {
            TesterType.NorraVioControl => TesterTypeDto.ElControl,
            TesterType.NorraVioDel => TesterTypeDto.ElDel,
            TesterType.Uninitialized => TesterTypeDto.Uninitialized,
            TesterType.NorraVioCryo2CL => TesterTypeDto.ElCryo2CL,
            var _ => throw new NotSupportedException($"Tester type {type} cant be parsed to dto")
        };
    }

    /// <summary>
    /// The tester kind a NorraVio controller reports, as the user interface shows it.
    /// </summary>
    public static TesterTypeDto ToDto(this NorraVio.Device.Messages.Controllers.TesterType type)
    {
        // Unlike the domain overload, an unknown device tester type falls back to Uninitialized
        // instead of throwing.
        return type switch
        {
            NorraVio.Device.Messages.Controllers.TesterType.I16 => TesterTypeDto.I16,
            NorraVio.Device.Messages.Controllers.TesterType.X8 => TesterTypeDto.X8,
            NorraVio.Device.Messages.Controllers.TesterType.Simulator => TesterTypeDto.Simulation,
            var _ => TesterTypeDto.Uninitialized
        };
    }
}
