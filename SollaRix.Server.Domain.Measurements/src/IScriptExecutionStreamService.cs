namespace SollaRix.Server.Domain.Measurements;

/// <summary>
/// The queries of recent output and log lines of script executions (ScriptExecutionStreamService);
/// reached through the queries it handles.
/// </summary>
public interface IScriptExecutionStreamService;
