namespace SollaRix.Server.Domain.Common.Contract.ScriptExecutions;

/// <summary>
/// An action on a running script execution, sent to the controller that runs it.
/// </summary>
public abstract record BaseScriptExecutionAction
{
    public required Guid ControllerId { get; init; }

    public required Guid ScriptExecutionId { get; init; }

    public required int Attempt { get; init; }
}

public record AbortScriptExecutionAction : BaseScriptExecutionAction;

public record PauseScriptExecutionAction : BaseScriptExecutionAction;

public record ResumeScriptExecutionAction : BaseScriptExecutionAction;

public record StopScriptExecutionAction : BaseScriptExecutionAction;

/// <summary>
/// Runs a Lua snippet inside the running script.
/// </summary>
public record ExecuteLuaDuringScriptExecutionAction : BaseScriptExecutionAction
{
    public required string Lua { get; init; }
}
