/*
 * Runs the host restart script and reports its outcome from the log it writes. ServerRestartAsync
 * clears the day's log, picks a PowerShell script on Windows or a shell script elsewhere, and
 * starts it through IHostScriptRunner without waiting for it. GetLastLogAsync later reads that
 * same log, so both methods rely on LogFilePath naming one file; because the name carries the
 * current date, they match only on the same calendar day.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerRestart
{
    public class ServerRestart : IServerRestart
    {
        private const string ScriptBaseName = "restart";

        private readonly ILogger<ServerRestart> _logger;
        private readonly IHostScriptRunner _hostScriptRunner;
        private readonly IServerSettings _serverSettings;

        /// <summary>
        /// Rebuilt on every read from the settings folder and today's date, giving a name like
        /// restart-yyyyMMdd.log.
        /// </summary>
        public string LogFilePath 
            => $"{_serverSettings.LogFilePath}/{ScriptBaseName}-{DateTime.Now:yyyyMMdd}.log";

        public ServerRestart(ILogger<ServerRestart> logger, IHostScriptRunner hostScriptRunner
            , IServerSettings serverSettings)
        {
            _logger = logger;
            _hostScriptRunner = hostScriptRunner;
            _serverSettings = serverSettings;
        }

        /// <summary>
        /// Success depends only on the marker text. A log containing "Restart successful" gives
        /// exit code 0 and a fixed success message. A log without it, or no log at all, gives -1
        /// with the log text or a not-found note. Any exception gives 1 with the message in the
        /// error field.
        /// </summary>
        public async Task<RunCommandResult> GetLastLogAsync()
        {
            try
            {
                var output = LogFilePath + " does not exist, seems like restart script has not been executed";
                var exitCode = -1;
                if (File.Exists(LogFilePath))
                {
                    output = await File.ReadAllTextAsync(LogFilePath).ConfigureAwait(false);
                    exitCode = output.Contains("Restart successful") ? 0 : -1;
                }

                _logger.LogInformation("Restart script output: {Output}", output);
                var outputAccordingToSuccessValue = exitCode == 0 ? "Server restart successful" : output;
                return new RunCommandResult(exitCode, outputAccordingToSuccessValue, string.Empty);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An exception occurred while get last restart log");
                return new RunCommandResult(1, string.Empty, "An exception occurred while get last restart log: " + ex.Message);
            }
        }

        public async Task ServerRestartAsync(ServerRestartCommand command)
        {
            // Drops the previous run's log first, so GetLastLogAsync cannot report an earlier
            // success for this attempt.
            _hostScriptRunner.DeleteFileOnTargetSystem(LogFilePath);

            if (OperatingSystem.IsWindows())
            {
                // If relaxing the policy fails, the restart stops here with the runner's result as
                // the exception text.
                var setExecutionResult = await _hostScriptRunner.SetExecutionPolicyAsync("Unrestricted").ConfigureAwait(false);
                if (!setExecutionResult.Success)
                {
                    throw new Exception(setExecutionResult.ToString());
                }

                var script = "scripts\\restart_win.ps1";

                script = script.ConvertRelativePathToAbsolutePathForLocalFile();
                _logger.LogInformation("Executing {Command}", script);

                if (!File.Exists(script))
                {
                    throw new FileNotFoundException("File not found: " + script);
                }

                // Not awaited, so the method returns while the script runs, and its outcome
                // reaches callers only through the log file.
                _hostScriptRunner.RunCommandOnTargetSystemAsync(script, LogFilePath)
                    .DoNotWait(_logger);
                return;
            }

            var scriptResetServer = "scripts/restart.sh";
            scriptResetServer = scriptResetServer.ConvertRelativePathToAbsolutePathForLocalFile();
            _logger.LogInformation("Executing {Command}", scriptResetServer);

            if (!File.Exists(scriptResetServer))
            {
                throw new FileNotFoundException("File not found: " + scriptResetServer);
            }

            _hostScriptRunner.RunCommandOnTargetSystemAsync(scriptResetServer, LogFilePath, command.RootPassword, false)
                .DoNotWait(_logger);
        }
    }
}
