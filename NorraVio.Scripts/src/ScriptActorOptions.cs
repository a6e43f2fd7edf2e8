using NorraVio.Core.Message;

namespace NorraVio.Scripts;

/// <summary>
/// What the manager hands a new script actor: its execution, whether to restore it from the data
/// repository, and the parent that is told when it stops.
/// </summary>
public sealed record ScriptActorOptions(ScriptExecutionId Id, bool RestoreScript, IScriptActorParent Parent);
