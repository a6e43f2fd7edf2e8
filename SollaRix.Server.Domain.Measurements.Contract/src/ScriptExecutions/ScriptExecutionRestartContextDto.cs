/*
 * Carries what a restart of a script execution needs: whether it can start, whether its test cell
 * was freed early, and the old and new script, channel and temperature controller. The executable
 * record compares each old and new pair through computed properties, so callers read a change flag
 * instead of comparing the fields themselves.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;

public record ScriptExecutionRestartContextDto : IServerDto
{
    public required Guid ScriptExecutionId { get; init; }
    public required bool IsStartable { get; init; }
    public required ScriptExecutionRestartContextExecutableDto Executable { get; init; }
}

public record ScriptExecutionRestartContextTestCell(bool FreedEarly);
public record ScriptExecutionRestartContextExecutableDto
{
    public required ScriptExecutionRestartContextTestCell TestCell { get; init; }
    public required ScriptExecutionRestartContextScript OldScript { get; init; }
    public required ScriptExecutionRestartContextScript NewScript { get; init; }
    public required ScriptExecutionChannelReferenceDto OldChannel { get; init; }
    public required ScriptExecutionChannelReferenceDto NewChannel { get; init; }
    public required ScriptExecutionRestartContextTemperatureController OldTemperatureController { get; init; }
    public required ScriptExecutionRestartContextTemperatureController NewTemperatureController { get; init; }

    /// <summary>
    /// A missing new channel counts as a change; otherwise the controller names and then the
    /// channel names are compared. OldChannel is read without a null check, so it must be set
    /// whenever NewChannel is. For example, old ControllerA/Ch1 against new ControllerA/Ch2 gives
    /// true.
    /// </summary>
    public bool IsChannelChanged
    {
        get
        {
            if (NewChannel == null)
                return true;

            if (NewChannel.ControllerName != OldChannel.ControllerName)
                return true;

            if (NewChannel.ChannelName != OldChannel.ChannelName)
                return true;

            return false;
        }
    }

    /// <summary>
    /// True if the id, version or name differs, and both scripts must be non-null. The same id with
    /// version 3 against version 4 reports a change.
    /// </summary>
    public bool IsScriptChanged => NewScript.Id != OldScript.Id
        || NewScript.Version != OldScript.Version
        || NewScript.Name != OldScript.Name;

    /// <summary>
    /// If both controllers are missing there is no change, and if exactly one is missing there is a
    /// change. When both are present, the id and then the name decide.
    /// </summary>
    public bool IsTemperatureControllerChanged
    {
        get
        {
            if (OldTemperatureController == null && NewTemperatureController == null)
                return false;

            if (OldTemperatureController == null && NewTemperatureController != null)
                return true;

            if (OldTemperatureController != null && NewTemperatureController == null)
                return true;

            if (OldTemperatureController?.TemperatureControllerId != NewTemperatureController?.TemperatureControllerId)
                return true;

            if (OldTemperatureController?.TemperatureControllerName != NewTemperatureController?.TemperatureControllerName)
                return true;

            return false;
        }
    }
}

public record ScriptExecutionRestartContextTemperatureController
{
    public required Guid TemperatureControllerId { get; set; }
    public required string TemperatureControllerName { get; set; }
}
public record ScriptExecutionRestartContextScript
{
    public required Guid Id { get; init; }
    public required string Name { get; init; }
    public required int Version { get; init; }
}
