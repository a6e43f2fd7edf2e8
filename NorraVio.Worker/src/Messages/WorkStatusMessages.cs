using NorraVio.Core.Message;

namespace NorraVio.Worker.Messages;

/// <summary>
/// A task was put in a board's queue.
/// </summary>
public sealed record WorkStatusQueued(Guid ChannelId, ScriptExecutionId ScriptExecutionId, string TaskType, string Description,
    Dictionary<string, object> Context);

/// <summary>
/// A queued task started or finished on its board.
/// </summary>
public sealed record WorkStatusChanged(Guid ChannelId, ScriptExecutionId ScriptExecutionId, WorkStateStatus Status);
