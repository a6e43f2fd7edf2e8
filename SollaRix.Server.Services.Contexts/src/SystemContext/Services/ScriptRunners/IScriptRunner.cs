/*
 * Service contract for running commands and scripts on the target system asynchronously, with each
 * run returning a RunCommandResult; it also sets an execution policy and deletes a file
 * synchronously. Several members take a log file path and a root password.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

public interface IScriptRunner
{
    public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string command, string? winLogFile = null);
    /// <summary>
    /// Overload resolution separates the two methods: a call with one or two strings binds to the
    /// first overload, because this one needs at least three arguments, and appendLog defaults to
    /// true.
    /// </summary>
    public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string bashCommand, string logFilePath,
        string rootPassword, bool appendLog = true);

    public Task<RunCommandResult> RunLocalScriptOnTargetSystemAsync(string localScriptPath, string scriptArguments,
        string[] additionalLocalFilesToCopy, string logFilePath, string rootPassword);

    public Task<RunCommandResult> RunUpgradeScriptAsync(string upgradeScriptPath, string logFilePath,
        string rootPassword);

    public Task<RunCommandResult> SetExecutionPolicyAsync(string policy);

    public void DeleteFileOnTargetSystem(string filePath);
}
