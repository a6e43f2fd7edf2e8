/*
 * Turns device state objects into message DTOs through stateless extension methods. Class
 * converters copy fields and return null for a null source. Enum converters map member to member
 * and throw for any value they do not list. Converters nest: a chamber's Current goes through the
 * current-state overload, a computer's Utilization through the private helper, server lists
 * through ToServerDto, and enums through their mappers.
 */
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Device.State;
using NorraVio.Device.Messages;
using NorraVio.Device.Messages.Messages;

namespace NorraVio.Device.Extensions;

public static class DtoExtensions
{
    /// <summary>
    /// A null work yields null. State is sent as its enum member name, so renaming a member changes
    /// the text the DTO carries.
    /// </summary>
    public static WorkDto? ToWorkDto(this WorkState? work)
    {
        if (work is null)
            return null;

        return new(work.ScriptExecutionId, work.TaskName, work.Description, work.State.ToString(), work.Context);
    }

    /// <summary>
    /// The parameter is not marked nullable, yet a null cell still returns null instead of
    /// throwing.
    /// </summary>
    public static CellDto? ToCellDto(this CellState cell)
    {
        if (cell is null)
            return null;

        return new(cell.IsPatButton, cell.Tag, cell.Variant, cell.Type);
    }

    /// <summary>
    /// The ?. keeps a null Current as null in the DTO; otherwise the reading is converted by the
    /// overload below.
    /// </summary>
    public static TemperatureControllerInChannelStateDto? ToDto(this ChamberInChannelState chamber)
    {
        if (chamber is null) return null;
        return new TemperatureControllerInChannelStateDto()
        {
            TemperatureControllerId = chamber.TemperatureControllerId,
            TemperatureControllerName = chamber.TemperatureControllerName,
            Current = chamber.Current?.ToDto(),
            IsFixed = chamber.IsFixed
        };
    }

    /// <summary>
    /// Reads current without a null check; the chamber overload above reaches it only through ?.
    /// </summary>
    public static TemperatureControllerInChannelCurrentDto ToDto(this TemperatureControllerInChannelCurrentState current)
    {
        return new TemperatureControllerInChannelCurrentDto()
        {
            CurrentTemperature = current.CurrentTemperature,
            SetPointTemperature = current.SetPointTemperature
        };
    }

    public static FirmwareDto? ToFirmwareDto(this FirmwareState firmware)
    {
        if (firmware is null)
            return null;

        return new(firmware.Version, firmware.Date);
    }

    /// <summary>
    /// Type is sent as its enum member name. The arguments are positional, so their order must
    /// match the BoardDto constructor.
    /// </summary>
    public static BoardDto? ToBoardDto(this BoardState board)
    {
        if (board is null)
            return null;

        return new(board.Type.ToString(), board.Version, board.Id, board.SerialNumber);
    }

    /// <summary>
    /// Being private, within this class only ToComputerDto uses it; a null utilization leaves the
    /// computer DTO's Utilization null.
    /// </summary>
    private static UtilizationDto? ToUtilizationDto(this UtilizationState utilization)
    {
        if (utilization is null)
            return null;

        return new()
        {
            CpuTemperature = utilization.CpuTemperature,
            CpuUtilisation = utilization.CpuUtilisation,
            HddUtilisation = utilization.HddUtilisation,
            RamUtilisation = utilization.RamUtilisation,
            UpdatedOn = utilization.UpdatedOn
        };
    }
    /// <summary>
    /// A missing PatTesterName becomes an empty string, so this mapping never puts null in that
    /// field.
    /// </summary>
    public static ServerDto? ToServerDto(this ServerState server)
    {
        if (server is null) return null;
            return new ServerDto()
        {
            ServerId = server.ServerId,
            Hostname = server.Hostname,
            PatTesterName = server.PatTesterName ?? "",
            IsConnected = server.IsConnected
        };
    }

    /// <summary>
    /// Maps each entry through ToServerDto in list order. A null entry becomes a null array
    /// element, and a null list makes Select throw ArgumentNullException.
    /// </summary>
    public static ServerDto[] ToServersDto(this IList<ServerState> server)
    {
        return server.Select(i => i.ToServerDto()).ToArray();
    }

    /// <summary>
    /// Covers I16, X8 and NotIdentified; any other value, such as an integer cast to the enum,
    /// throws NotSupportedException carrying the value's text.
    /// </summary>
    public static TesterTypeDto ToTesterTypeDto(this TesterType testerType) => testerType switch
    {
        TesterType.I16 => TesterTypeDto.I16,
        TesterType.X8 => TesterTypeDto.X8,
        TesterType.NotIdentified => TesterTypeDto.NotIdentified,
        _ => throw new NotSupportedException(testerType.ToString())
    };

    /// <summary>
    /// Also returns null when the software version or hostname is missing, so a computer with only
    /// partly known details yields no DTO; the version is sent as its ToString text.
    /// </summary>
    public static EmbeddedComputerDto? ToComputerDto(this EmbeddedComputerState embeddedComputer)
    {
        if (embeddedComputer is null ||
            embeddedComputer.MidevioSoftwareVersion is null ||
            embeddedComputer.Hostname is null)
            return null;

        return new EmbeddedComputerDto()
        {
            IPs = embeddedComputer.IPs,
            Hostname = embeddedComputer.Hostname,
            MidevioSoftwareVersion = embeddedComputer.MidevioSoftwareVersion.ToString(),
            Utilization = embeddedComputer.Utilization.ToUtilizationDto(),
            Statistics = embeddedComputer.Statistics
        };
    }

    /// <summary>
    /// Type and AssignmentMode go through the throwing mappers below, so an unlisted value aborts
    /// the whole conversion rather than giving a partial DTO.
    /// </summary>
    public static TemperatureControllerDto? ToTemperatureControllerDto(this TemperatureControllerState chamber)
    {
        if (chamber is null) return null;

        return new TemperatureControllerDto()
        {
            TemperatureControllerId = chamber.TemperatureControllerId,
            TemperatureControllerName = chamber.TemperatureControllerName,
            Temperature = chamber.Temperature,
            SetPointTemperature = chamber.SetPointTemperature,
            AssignmentMode = chamber.AssignmentMode.ToDto(),
            Type = chamber.Type.ToDto()
        };
    }

    public static TemperatureControllerTypeDto ToDto(this TemperatureControllerType type) => type switch
    {
        TemperatureControllerType.I16Chamber => TemperatureControllerTypeDto.I16Chamber,
        TemperatureControllerType.TempController1 => TemperatureControllerTypeDto.TempController1,
        TemperatureControllerType.Simulated => TemperatureControllerTypeDto.Simulated,
        _ => throw new NotSupportedException(type.ToString())
    };

    public static TemperatureControllerAssignmentModeDto ToDto(this TemperatureControllerAssignmentMode mode) => mode switch
    {
        TemperatureControllerAssignmentMode.Automatic => TemperatureControllerAssignmentModeDto.Automatic,
        TemperatureControllerAssignmentMode.Manual => TemperatureControllerAssignmentModeDto.Manual,
        _ => throw new NotSupportedException(mode.ToString())
    };
    /// <summary>
    /// Copies each reading, AdditionalData and UpdatedOn field by field; a null state gives null.
    /// </summary>
    public static MultiMeterStateDto? ToDto(this MultiMeterState state)
    {
        if (state is null)
            return null;

        return new()
        {
            I12 = state.I12,
            I1R = state.I1R,
            I2R = state.I2R,
            V12 = state.V12,
            V1R = state.V1R,
            V2R = state.V2R,
            AdditionalData = state.AdditionalData,
            UpdatedOn = state.UpdatedOn
        };
    }

    /// <summary>
    /// Severity passes through the mapper below, so an unlisted severity throws
    /// ArgumentOutOfRangeException here.
    /// </summary>
    public static ChannelErrorStateDto? ToDto(this ErrorState state)
    {
        if (state is null)
            return null;
        return new(state.Severity.ToDto(), state.Message);
    }
    /// <summary>
    /// Unlike the tester and controller mappers, unknown values throw ArgumentOutOfRangeException
    /// rather than NotSupportedException.
    /// </summary>
    public static SeverityEnumDto ToDto(this SeverityEnum severity) => severity switch
    {
        SeverityEnum.Error => SeverityEnumDto.Error,
        SeverityEnum.Warning => SeverityEnumDto.Warning,
        SeverityEnum.Info => SeverityEnumDto.Info,
        _ => throw new ArgumentOutOfRangeException(nameof(severity), severity, null)
    };

    /// <summary>
    /// Each of the ten listed states maps to the same-named DTO member; any state without a line
    /// here throws when converted.
    /// </summary>
    public static BoardConnectionStatesDto ToDto(this BoardConnectionStates state) => state switch
    {
        BoardConnectionStates.UninitializedHardware => BoardConnectionStatesDto.UninitializedHardware,
        BoardConnectionStates.CheckFirmware => BoardConnectionStatesDto.CheckFirmware,
        BoardConnectionStates.Connecting => BoardConnectionStatesDto.Connecting,
        BoardConnectionStates.Initializing => BoardConnectionStatesDto.Initializing,
        BoardConnectionStates.Connected => BoardConnectionStatesDto.Connected,
        BoardConnectionStates.Disconnecting => BoardConnectionStatesDto.Disconnecting,
        BoardConnectionStates.Disconnected => BoardConnectionStatesDto.Disconnected,
        BoardConnectionStates.Error => BoardConnectionStatesDto.Error,
        BoardConnectionStates.NotFound => BoardConnectionStatesDto.NotFound,
        BoardConnectionStates.Detected => BoardConnectionStatesDto.Detected,
        _ => throw new ArgumentOutOfRangeException(nameof(state), state, null)
    };

}
