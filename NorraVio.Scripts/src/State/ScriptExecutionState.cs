/*
 * Tracks one script execution. The Id is fixed when the object is created, the timestamps and end
 * type stay null until they are set, and Exports maps each string key to its export progress.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts.State;

public class ScriptExecutionState
{
    public required ScriptExecutionId Id { get; init; }
    public ScriptExecutionParameter? Parameter { get; set; }

    public DateTimeOffset? StartedOn { get; set; }
    public DateTimeOffset? EndedOn { get; set; }
    public DateTimeOffset? PausedOn { get; set; }
    public DateTimeOffset? FirstNegativeTimeMessageOn { get; set; }
    public DateTimeOffset? FirstPositiveTimeMessageOn { get; set; }
    public ScriptExecutionEndType? ScriptExecutionEndType { get; set; }

    /// <summary>
    /// Exports is a public field, so callers can replace the dictionary as well as change its
    /// entries.
    /// </summary>
    public IDictionary<string, ExportState> Exports = new Dictionary<string, ExportState>();
}
