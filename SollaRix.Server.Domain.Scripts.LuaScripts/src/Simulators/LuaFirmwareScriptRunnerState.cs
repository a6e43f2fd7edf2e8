/*
 * Mutable state of one script run: lifecycle timestamps, the execution parameter, a state string,
 * and output buffers keyed by string; TimestampHelper sets the first positive and negative time
 * anchors.
 */
using NorraVio.Device.Messages.Scripts;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class LuaFirmwareScriptRunnerState
{
    public DateTimeOffset CreatedOn { get; set; } = DateTimeOffset.Now;
    public DateTimeOffset? StartedOn { get; set; }
    public DateTimeOffset? EndedOn { get; set; }
    public DateTimeOffset? PausedOn { get; set; }
    public DateTimeOffset? FirstPositiveTimeMessageOn { get; set; }
    public DateTimeOffset? FirstNegativeTimeMessageOn { get; set; }
    public ScriptExecutionParameterDto? Parameter { get; set; }
    public string CurrentState { get; set; }
    public Dictionary<string, OutputBuffer> OutputBuffers { get; } = new();
}
