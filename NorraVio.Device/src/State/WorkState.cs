/*
 * Describes a task within a script execution: its name, description, work type, context values and
 * status.
 */
using NorraVio.Core.Message;
using NorraVio.Worker.Messages;

namespace NorraVio.Device.State;

public record WorkState(
    ScriptExecutionId ScriptExecutionId,
    string TaskName,
    string Description,
    WorkStateStatus State,
    string WorkType,
    Dictionary<string, Object> Context)
{
    /// <summary>
    /// Redeclares the positional State with a setter, so the status can change after construction
    /// while the other members stay init-only.
    /// </summary>
    public WorkStateStatus State { get; set; } = State;
}
