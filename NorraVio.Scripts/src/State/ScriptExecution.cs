/*
 * State of one script execution: its id, parameters and start time.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts.State;

public record ScriptExecution
{
    public ScriptExecutionId Id { get; init; }
    /// <summary>
    /// The end time and the end type stay settable after creation.
    /// </summary>
    public DateTimeOffset? EndedOn { get; set; }
    public ScriptExecutionEndType? ScriptExecutionEndType { get; set; }
    public ScriptExecutionParameter Parameter { get; init; }
    public DateTimeOffset? StartedOn { get; init; }
}
