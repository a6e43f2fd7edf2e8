/*
 * Turns controller runtime state, device messages and connection data into contract DTOs through
 * extension methods. ControllerState.ToDto is the entry point and fans out to the per-part
 * converters. It hands the same test cells and open experiments down through each channel to its
 * cell. There a cell is matched to a test cell by tag, and then to an open experiment by that test
 * cell's id. Connection state mapping first maps the disconnection reasons and then derives a
 * display string from them. The enum converters throw ArgumentOutOfRangeException for any value
 * they do not list, and no method keeps state between calls.
 */
using SollaRix.Server.Domain.Controller.Other;
using SollaRix.Server.Domain.Controller.Runtime;
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Controller.Runtime.States.Controller;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using BoardConnectionStatesDto = NorraVio.Device.Messages.Controllers.BoardConnectionStatesDto;
using WorkDto = NorraVio.Device.Messages.Controllers.WorkDto;

namespace SollaRix.Server.Domain.Controller.Configuration;

/// <summary>
/// Several methods share the names of their device-message inputs and differ only by namespace, so
/// fully qualified parameter types decide which overload is picked.
/// </summary>
public static class ControllerMappingExtensions
{
    /// <summary>
    /// A null embedded computer, temperature controller list, channel list or server becomes null
    /// in the DTO, not an empty array. testCells and openExperiments go unchanged to every channel,
    /// so each cell is looked up in the same snapshot.
    /// </summary>
    public static ControllerStateDto ToDto(
        this ControllerState state,
        ControllerTestCell[] testCells,
        List<ControllerOpenExperiment> openExperiments)
    {
        return new ControllerStateDto
        {
            EmbeddedComputer = state.EmbeddedComputer?.ToDto(),
            TemperatureControllers = state.TemperatureControllers?
                .Select(tc => tc.ToDto())
                .ToArray(),
            Channels = state.Channels?
                .Select(c => c.ToDto(testCells, openExperiments))
                .ToArray(),
            Server = state.Server?.ToDto(),
            TesterType = state.TesterType.ToDto()
        };
    }
    public static EmbeddedComputerDto ToDto(this EmbeddedComputerMessage message)
    {
        return new EmbeddedComputerDto
        {
            Hostname = message.Hostname,
            IPs = message.IPs,
            Utilization = message.Utilization?.ToDto(),
            MidevioSoftwareVersion = message.MidevioSoftwareVersion
        };
    }

    /// <summary>
    /// The parameter is the device-message UtilizationDto and the result is the contract type of
    /// the same name; the fields are copied one for one.
    /// </summary>
    public static UtilizationDto ToDto(this NorraVio.Device.Messages.Controllers.UtilizationDto utilization)
    {
        return new UtilizationDto
        {
            CpuTemperature = utilization.CpuTemperature,
            CpuUtilisation = utilization.CpuUtilisation,
            HddUtilisation = utilization.HddUtilisation,
            RamUtilisation = utilization.RamUtilisation,
            UpdatedOn = utilization.UpdatedOn
        };
    }

    public static TemperatureControllerInControllerDto ToDto(this NorraVio.Device.Messages.Controllers.TemperatureControllerDto controller)
    {
        return new TemperatureControllerInControllerDto
        {
            TemperatureControllerId = controller.TemperatureControllerId,
            TemperatureControllerName = controller.TemperatureControllerName,
            Temperature = controller.Temperature,
            SetPointTemperature = controller.SetPointTemperature,
        };
    }

    /// <summary>
    /// Work is read directly, so it must be non-null: its Length sets IsTesting, and it is passed
    /// whole to the cell mapping. For example, one work entry gives IsTesting true, and an empty
    /// array gives false. Optional parts such as firmware, cell, board, multimeter and error state
    /// stay null when the message lacks them.
    /// </summary>
    public static ChannelDto ToDto(
        this NorraVio.Device.Messages.Controllers.ChannelDto channel,
        ControllerTestCell[] testCells,
        List<ControllerOpenExperiment> openExperiments)
    {
        return new ChannelDto
        {
            Name = channel.Name,
            Firmware = channel.Firmware?.ToDto(),
            Cell = channel.Cell?.ToDto(testCells, openExperiments, channel.Work),
            TemperatureController = channel.TemperatureController?.ToDto(),
            Id = channel.Id,
            Board = channel.Board?.ToDto(),
            State = channel.State.ToDto(),
            StateDescription = channel.StateDescription,
            MultiMeter = channel.MultiMeter?.ToDto(),
            RxSum = channel.RxSum,
            TxSum = channel.TxSum,
            IsTesting = channel.Work.Length != 0,
            RxAvg = channel.RxAvg,
            TxAvg = channel.TxAvg,
            ChannelErrorState = channel.ChannelErrorState?.ToDto()
        };
    }

    /// <summary>
    /// The ?. in the channel mapping already skips null error states, so this check only covers
    /// direct calls with null.
    /// </summary>
    public static ChannelErrorStateDto? ToDto(this NorraVio.Device.Messages.Controllers.ChannelErrorStateDto errorState)
    {
        if (errorState == null)
        {
            return null;
        }
        
        return new ChannelErrorStateDto(errorState.SeverityEnum.ToDto(), errorState.Message);
    }
    
    /// <summary>
    /// Only Info, Warning and Error are mapped; any other value, including an undefined cast
    /// integer, throws.
    /// </summary>
    public static ChannelSeverityEnumDto ToDto(this NorraVio.Device.Messages.Controllers.SeverityEnumDto severity)
    {
        return severity switch
        {
            NorraVio.Device.Messages.Controllers.SeverityEnumDto.Info => ChannelSeverityEnumDto.Info,
            NorraVio.Device.Messages.Controllers.SeverityEnumDto.Warning => ChannelSeverityEnumDto.Warning,
            NorraVio.Device.Messages.Controllers.SeverityEnumDto.Error => ChannelSeverityEnumDto.Error,
            _ => throw new ArgumentOutOfRangeException()
        };
    }
    
    public static FirmwareDto ToDto(this NorraVio.Device.Messages.Controllers.FirmwareDto firmware)
    {
        return new FirmwareDto(firmware.Version, firmware.Date);
    }

    /// <summary>
    /// Matching is by CellTag alone, and the first test cell found wins. With no match, TestCellId,
    /// TestCellType and BuildNumber are null and BuildName becomes "". The experiment hint is the
    /// first open experiment whose TestCellId equals the matched test cell's id. For example, tag
    /// "A1" matching test cell 7 picks the first open experiment for cell 7, stamped with the first
    /// work item's id.
    /// </summary>
    public static CellDto ToDto(
        this NorraVio.Device.Messages.Controllers.CellDto cell,
        ControllerTestCell[] testCells,
        List<ControllerOpenExperiment> openExperiments,
        WorkDto[] workDtos)
    {
        var testCell = testCells.FirstOrDefault(tc => tc.CellTag == cell.CellTag);
        // Only the first work item counts. An empty array gives null here, so the hint then
        // carries no script execution id.
        var workDto = workDtos.FirstOrDefault();
        var scriptExecutionId = workDto?.Id.Id;
        return new CellDto
        {
            TestCellId = testCell?.TestCellId,
            TestCellType = testCell?.TestCellType,
            CellTag = cell.CellTag,
            CellVariant = cell.CellVariant,
            CellType = cell.CellType,
            HasPatButton = cell.HasPatButton,
            BuildName = testCell?.BuildName ?? "",
            BuildNumber = testCell?.BuildNumber,
            Experiment = openExperiments.FirstOrDefault(i => i.TestCellId == testCell?.TestCellId)?.ToDto(scriptExecutionId)
        };
    }

    public static BoardDto ToDto(this NorraVio.Device.Messages.Controllers.BoardDto board)
    {
        return new BoardDto(board.Type, board.Version, board.Id, board.SerialNumber);
    }
    
    /// <summary>
    /// Each of the ten device states maps to the contract state of the same name; anything else
    /// throws with the value attached.
    /// </summary>
    public static BoardConnectionStateDto ToDto(this BoardConnectionStatesDto state)
    {
        return state switch
        {
            BoardConnectionStatesDto.UninitializedHardware => BoardConnectionStateDto.UninitializedHardware,
            BoardConnectionStatesDto.CheckFirmware => BoardConnectionStateDto.CheckFirmware,
            BoardConnectionStatesDto.Connecting => BoardConnectionStateDto.Connecting,
            BoardConnectionStatesDto.Initializing => BoardConnectionStateDto.Initializing,
            BoardConnectionStatesDto.Connected => BoardConnectionStateDto.Connected,
            BoardConnectionStatesDto.Disconnecting => BoardConnectionStateDto.Disconnecting,
            BoardConnectionStatesDto.Disconnected => BoardConnectionStateDto.Disconnected,
            BoardConnectionStatesDto.Error => BoardConnectionStateDto.Error,
            BoardConnectionStatesDto.NotFound => BoardConnectionStateDto.NotFound,
            BoardConnectionStatesDto.Detected => BoardConnectionStateDto.Detected,
            _ => throw new ArgumentOutOfRangeException(nameof(BoardConnectionStatesDto), state, null)
        };
    }

    public static MultiMeterStateDto ToDto(this NorraVio.Device.Messages.Controllers.MultiMeterStateDto multiMeter)
    {
        return new MultiMeterStateDto
        {
            I12 = multiMeter.I12,
            I1R = multiMeter.I1R,
            I2R = multiMeter.I2R,
            V12 = multiMeter.V12,
            V1R = multiMeter.V1R,
            V2R = multiMeter.V2R,
            UpdatedOn = multiMeter.UpdatedOn,
            AdditionalData = multiMeter.AdditionalData
        };
    }

    public static TemperatureControllerInChannelStateDto ToDto(this NorraVio.Device.Messages.Controllers.TemperatureControllerInChannelStateDto temperatureController)
    {
        return new TemperatureControllerInChannelStateDto
        {
            TemperatureControllerId = temperatureController.TemperatureControllerId,
            TemperatureControllerName = temperatureController.TemperatureControllerName,
            IsFixed = temperatureController.IsFixed
        };
    }

    public static ServerDto ToDto(this NorraVio.Device.Messages.Controllers.ServerDto server)
    {
        return new ServerDto
        {
            Hostname = server.Hostname,
            IsConnected = server.IsConnected,
            Name = server.Name
        };
    }

    /// <summary>
    /// The primary address is the first entry in NetworkAddresses, or "" when the list is empty.
    /// NetworkAddresses must be non-null because FirstOrDefault is called on it.
    /// </summary>
    public static ControllerSettingsDto ToDto(this ControllerSettings settings)
    {
        return new ControllerSettingsDto
        {
            NetworkAddresses = settings.NetworkAddresses,
            Name = settings.Name,
            Coupling = settings.Coupling?.ToDto(),
            CalculatedPrimaryNetworkAddress = settings.NetworkAddresses.FirstOrDefault() ?? ""
        };
    }

    public static CouplingDto ToDto(this Coupling coupling)
    {
        return new CouplingDto(coupling.Key);
    }

    /// <summary>
    /// DisconnectionReasons must be non-null. The display state is set after the initializer,
    /// because it reads the reason array already mapped onto the DTO.
    /// </summary>
    public static ConnectionStateDto ToDto(this ConnectionState connectionState)
    {
        var dto = new ConnectionStateDto
        {
            IsNetworkConnected = connectionState.IsNetworkConnected,
            AvailableVersion = connectionState.AvailableVersion?.ToDto(),
            DisconnectionReasons = connectionState.DisconnectionReasons.Select(i => i.ToDto()).ToArray(),
            DisconnectionReason = connectionState.DisconnectionReason?.ToDto()
        };
        // Running this before the initializer finished would leave DisconnectionReasons unset and
        // the display text wrong.
        dto.CalculatedDisplayState = CalculateDisplayStateForDto(dto);
        return dto;
    }


    public static AvailableVersionDto ToDto(this AvailableVersion version)
    {
        return new AvailableVersionDto(version.CurrentVersion, version.TargetVersion);
    }

    /// <summary>
    /// Each message is mapped in order into a new array; Messages must be non-null.
    /// </summary>
    public static ReasonDto ToDto(this Reason reason)
    {
        return new ReasonDto
        {
            Messages = reason.Messages.Select(m => m.ToDto()).ToArray(),
        };
    }
    public static ReasonMessagesDto ToDto(this ReasonMessage message)
    {
        return new ReasonMessagesDto
        {
            Type = message.Type,
            Message = message.Message,
            Context = message.Context,
            ContextType = message.ContextType,
            Severity = message.Severity,
        };
    }
    
    /// <summary>
    /// Checks run in fixed priority: UpdateRequired, then UntrustedCertificate, then Decoupled, and
    /// only then the network flag. For example, reasons {Decoupled, UpdateRequired} give "Update
    /// Required". NoNetworkConnection is never checked by name, so with only that reason the result
    /// rests on IsNetworkConnected alone.
    /// </summary>
    private static string CalculateDisplayStateForDto(this ConnectionStateDto connectionStateDto)
    {
        var disconnectionReasons = connectionStateDto.DisconnectionReasons;
        
        if (disconnectionReasons.Contains(ControllerDisconnectionReasonsDto.UpdateRequired))
            return "Update Required";

        if (disconnectionReasons.Contains(ControllerDisconnectionReasonsDto.UntrustedCertificate))
            return "Untrusted connection, please renew trust";

        if (disconnectionReasons.Contains(ControllerDisconnectionReasonsDto.Decoupled))
            return "Decoupled, please reconnect PAT-Tester";

        if (connectionStateDto.IsNetworkConnected)
            return "Connected";
        
        return "Disconnected";
    }

    /// <summary>
    /// Four reasons are mapped by name; any other value throws with the argument name and value.
    /// </summary>
    public static ControllerDisconnectionReasonsDto ToDto(this ControllerDisconnectionReasons reason)
    {
        return reason switch
        {
            ControllerDisconnectionReasons.UntrustedCertificate => ControllerDisconnectionReasonsDto
                .UntrustedCertificate,
            ControllerDisconnectionReasons.Decoupled => ControllerDisconnectionReasonsDto.Decoupled,
            ControllerDisconnectionReasons.UpdateRequired => ControllerDisconnectionReasonsDto.UpdateRequired,
            ControllerDisconnectionReasons.NoNetworkConnection => ControllerDisconnectionReasonsDto
                .NoNetworkConnection,
            _ => throw new ArgumentOutOfRangeException(nameof(reason), reason, null)
        };
    }
    

    /// <summary>
    /// An open experiment has no script execution id of its own, so the caller passes it in; it is
    /// null when the channel has no work.
    /// </summary>
    public static ExperimentHintDto ToDto(this ControllerOpenExperiment entry, Guid? scriptExecutionId)
    {
        return new ExperimentHintDto
        {
            ScriptExecutionId = scriptExecutionId,
            ExperimentId = entry.ExperimentId,
            ExperimentName = entry.ExperimentName,
            CellGroupId = entry.CellGroupId,
            CellGroupName = entry.CellGroupName,
            TestCellId = entry.TestCellId
        };
    }
    
    /// <summary>
    /// Produces the same hint shape as the open-experiment overload, but the script execution id
    /// comes from the history entry itself.
    /// </summary>
    public static ExperimentHintDto ToDto(this ScriptExecutionHistoryEntry entry)
    {
        return new ExperimentHintDto
        {
            ScriptExecutionId = entry.ScriptExecutionId,
            ExperimentId = entry.ExperimentId,
            ExperimentName = entry.ExperimentName,
            CellGroupId = entry.CellGroupId,
            CellGroupName = entry.CellGroupName,
            TestCellId = entry.TestCellId
        };
    }
    
}
