/*
 * Starts a host reset script and later reports its result from a date-stamped log.
 * FactoryResetAsync clears the log, then launches a PowerShell script on Windows or a shell script
 * elsewhere, with LogFilePath as the output target, and does not await it. GetLastLogAsync reads
 * that same path and counts only the text "Reset successful" as success.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.FactoryReset;

public class FactoryReset : IFactoryReset
{
    private const string ScriptBaseName = "reset";
    private readonly IHostScriptRunner _scriptRunner;
    private readonly IServerSettings _serverSettings;

    private readonly ILogger<FactoryReset> _logger;

    /// <summary>
    /// The path is rebuilt from the local date on every access, so a reset started before midnight
    /// and checked after it looks for a different file.
    /// </summary>
    public string LogFilePath => $"{_serverSettings.LogFilePath}/{ScriptBaseName}-{DateTime.Now:yyyyMMdd}.log";

    public FactoryReset(IHostScriptRunner scriptRunner, IServerSettings serverSettings,
        ILogger<FactoryReset> logger)
    {
        _scriptRunner = scriptRunner;
        _serverSettings = serverSettings;
        _logger = logger;
    }

    public async Task<RunCommandResult> GetLastLogAsync()
    {
        try
        {
            // These defaults describe the missing-file case: exit code -1, with this text as the
            // output.
            var logOutput = LogFilePath + " does not exist, seems like reset script has not been executed";
            var exitCode = -1;
            if (File.Exists(LogFilePath))
            {
                logOutput = await File.ReadAllTextAsync(LogFilePath).ConfigureAwait(false);
                // Any log that lacks the success marker maps to -1, including a partial log read
                // while the unawaited script is still writing.
                exitCode = logOutput.Contains("Reset successful") ? 0 : -1;
            }

            _logger.LogInformation("Reset script output: {Output}", logOutput);
            var stdOut = (exitCode == 0 ? "Reset successful" : logOutput);
            return new RunCommandResult(exitCode, stdOut, string.Empty);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "An exception occurred while get last reset log");
            // Read failures return exit code 1, which differs from the -1 above, and put the
            // message in the error output instead of standard output.
            return new RunCommandResult(1, string.Empty, "An exception occurred while get last reset log: " + e.Message);
        }
    }

    public async Task FactoryResetAsync(FactoryResetCommand command)
    {
        // Clean reset log file
        _scriptRunner.DeleteFileOnTargetSystem(LogFilePath);

        // Deleting the log first keeps GetLastLogAsync from reporting a success marker left by an
        // earlier run. On Windows the execution policy is set before launching, and a failed
        // result aborts with an exception.
        if (OperatingSystem.IsWindows())
        {
            var executionPolicyResult = await _scriptRunner.SetExecutionPolicyAsync("Unrestricted").ConfigureAwait(false);
            if (!executionPolicyResult.Success)
            {
                throw new Exception(executionPolicyResult.ToString());
            }
        
            var pathToPowerShellScript = "scripts\\reset_win.ps1";
            pathToPowerShellScript = pathToPowerShellScript.ConvertRelativePathToAbsolutePathForLocalFile();
            _logger.LogInformation("Executing {Command}", pathToPowerShellScript);
            if (!System.IO.File.Exists(pathToPowerShellScript))
            {
                throw new FileNotFoundException("File not found: " + pathToPowerShellScript);
            }
            // This call is not awaited, so the method returns before the script ends. The root
            // password is passed only on the non-Windows path.
            _scriptRunner.RunCommandOnTargetSystemAsync(pathToPowerShellScript, LogFilePath).DoNotWait(_logger);
            
            return;
        }
        
        var pathToScript = "scripts/reset.sh";
        pathToScript = pathToScript.ConvertRelativePathToAbsolutePathForLocalFile();
        _logger.LogInformation("Executing {Command}", pathToScript);
        if (!System.IO.File.Exists(pathToScript))
        {
            throw new FileNotFoundException("File not found: " + pathToScript);
        }
        _scriptRunner.RunCommandOnTargetSystemAsync(pathToScript, LogFilePath, command.RootPassword).DoNotWait(_logger);
    }
}
