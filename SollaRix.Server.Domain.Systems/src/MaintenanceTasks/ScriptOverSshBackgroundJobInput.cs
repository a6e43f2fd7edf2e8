/*
 * Immutable positional record grouping a script path, its arguments, SSH runner settings and a log
 * name.
 */
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

/// <summary>
/// Record equality compares Arguments by array reference, not element by element.
/// </summary>
public record ScriptOverSshBackgroundJobInput(string Name, string ScriptPath, string[] Arguments, bool ContinueAfterApplicationShutdown, SSHRunnerConfig Config, string LogName);
