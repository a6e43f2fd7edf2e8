using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

/// <summary>
/// Runs commands and scripts on the server's own machine: through bash on Linux, through
/// PowerShell on Windows. Commands given a root password run through "sudo -S" with the password
/// on standard input (directly when the server is root already). Output goes to the log file when
/// one is given.
/// </summary>
public class HostScriptRunner : IHostScriptRunner
{
    private readonly ILogger<HostScriptRunner> _logger;

    public HostScriptRunner(ILogger<HostScriptRunner> logger)
    {
        _logger = logger;
    }

    public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string command, string? winLogFile = null)
    {
        return OperatingSystem.IsWindows()
            ? RunAsync("powershell", new[] { "-NoProfile", "-Command", command }, null, winLogFile, true)
            : RunAsync("bash", new[] { "-c", command }, null, null, true);
    }

    public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string bashCommand, string logFilePath,
        string rootPassword, bool appendLog = true)
    {
        // A server that already runs as root needs no sudo (and may have none installed).
        return Environment.UserName == "root"
            ? RunAsync("bash", new[] { "-c", bashCommand }, null, logFilePath, appendLog)
            : RunAsync("sudo", new[] { "-S", "-p", "", "bash", "-c", bashCommand }, rootPassword, logFilePath, appendLog);
    }

    public Task<RunCommandResult> RunLocalScriptOnTargetSystemAsync(string localScriptPath, string scriptArguments,
        string[] additionalLocalFilesToCopy, string logFilePath, string rootPassword)
    {
        // The script and its companions are copied away first, so the script may replace the
        // files it came from (an update replaces the server's own folder).
        var folder = Directory.CreateTempSubdirectory("sollarix-script-").FullName;
        foreach (var file in additionalLocalFilesToCopy.Append(localScriptPath))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);

        var script = Path.Combine(folder, Path.GetFileName(localScriptPath));
        return RunCommandOnTargetSystemAsync($"bash '{script.Replace("'", "'\\''")}' {scriptArguments}", logFilePath,
            rootPassword);
    }

    public Task<RunCommandResult> RunUpgradeScriptAsync(string upgradeScriptPath, string logFilePath, string rootPassword)
    {
        return RunCommandOnTargetSystemAsync($"bash '{upgradeScriptPath.Replace("'", "'\\''")}'", logFilePath, rootPassword);
    }

    public Task<RunCommandResult> SetExecutionPolicyAsync(string policy)
    {
        if (!OperatingSystem.IsWindows()) return Task.FromResult(new RunCommandResult(0, string.Empty, string.Empty));
        return RunCommandOnTargetSystemAsync($"Set-ExecutionPolicy {policy} -Scope CurrentUser -Force");
    }

    public void DeleteFileOnTargetSystem(string filePath)
    {
        if (File.Exists(filePath)) File.Delete(filePath);
    }

    private async Task<RunCommandResult> RunAsync(string file, IEnumerable<string> arguments, string? input,
        string? logFile, bool appendLog)
    {
        var info = new ProcessStartInfo(file)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        foreach (var argument in arguments) info.ArgumentList.Add(argument);

        _logger.LogDebug("Running {File} {Arguments}", file, info.ArgumentList);
        using var process = Process.Start(info) ?? throw new InvalidOperationException($"{file} could not be started");
        if (input != null) await process.StandardInput.WriteLineAsync(input).ConfigureAwait(false);
        process.StandardInput.Close();

        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync().ConfigureAwait(false);
        var result = new RunCommandResult(process.ExitCode, await output.ConfigureAwait(false), await error.ConfigureAwait(false));

        if (!string.IsNullOrEmpty(logFile))
        {
            var text = result.Output + result.Error;
            // The log folder (e.g. logs/update-<date>) does not exist before the first run.
            var logFolder = Path.GetDirectoryName(logFile);
            if (!string.IsNullOrEmpty(logFolder)) Directory.CreateDirectory(logFolder);
            if (appendLog) await File.AppendAllTextAsync(logFile, text).ConfigureAwait(false);
            else await File.WriteAllTextAsync(logFile, text).ConfigureAwait(false);
        }

        return result;
    }
}
