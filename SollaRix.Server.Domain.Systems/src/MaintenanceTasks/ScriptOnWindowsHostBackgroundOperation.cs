/*
 * Runs a script on the local Windows host as a background operation, taking one of two runner
 * paths depending on ContinueAfterApplicationShutdown. When it is true, RunAsync first sets the
 * PowerShell execution policy, builds a log file path and starts the script without hangup. When
 * it is false, the script runs with hangup and no log file. In both paths the runner's messages go
 * to the context logger, and an exit code other than zero becomes a Fail result. Exceptions are
 * written to both the injected logger and the context logger, then rethrown, so callers see them
 * as exceptions rather than as a Fail result.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Domain.Systems.ScriptRunner;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Extensions;
using Serilog;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public sealed class ScriptOnWindowsHostBackgroundOperation : IBackgroundOperation
{
    private readonly ScriptOnWindowsHostBackgroundJobInput _input;
    private readonly IHostScriptRunner _runner;
    private readonly ILogger<ScriptOnWindowsHostBackgroundOperation> _logger;
    private readonly ILogFilePathFactory _logFilePathFactory;

    /// <summary>
    /// Assigned once when the object is constructed, so each operation instance carries its own
    /// identifier.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    public ScriptOnWindowsHostBackgroundOperation(ScriptOnWindowsHostBackgroundJobInput input,
        IHostScriptRunner runner, ILogFilePathFactory logFilePathFactory, ILogger<ScriptOnWindowsHostBackgroundOperation> logger)
    {
        _input = input;
        _runner = runner;
        _logFilePathFactory = logFilePathFactory;
        _logger = logger;
    }


    public string Description => _input.Name;

    public async Task<BackgroundOperationResult> RunAsync(IBackgroundOperationContext context)
    {
        try
        {
            context.Logger.LogInfo(
                "Starting script: " + _input.ScriptPath + " " + _input.Arguments.JoinBy(groupSeparator: " "));
            // This flag alone picks the path: the policy step and the log file are used only when
            // the script must outlive the application.
            if (_input.ContinueAfterApplicationShutdown)
            {
                context.Logger.LogInfo("Settings PowerShell execution policy");
                var poweShellPolicyResult =
                    await _runner.SetPowerShellExecutionPolicyAsync(policy: "Unrestricted").ConfigureAwait(false);
                // A failed policy result is turned into an exception, so the script never starts
                // and the catch block logs and rethrows it.
                if (!poweShellPolicyResult.Success)
                {
                    throw new Exception(message: poweShellPolicyResult.ToString());
                }

                // LogFileName is null-forgiven here, so this path expects the input to supply it
                // whenever ContinueAfterApplicationShutdown is true.
                var logFile = _logFilePathFactory.GenerateLogFilePath(_input.LogFileName!);
                context.Logger.LogInfo("Starting script with no hangup: " +
                                       _input.ScriptPath.ConvertRelativePathToAbsolutePathForLocalFile()
                                       + " " + _input.Arguments.JoinBy(groupSeparator: " "));
                context.Logger.LogInfo("Please check the " + logFile.Path + " for the script output");

                var commandResult =
                    await _runner.RunFileOnWindowsSystemWithoutHangupAsync(
                        scriptPath: _input.ScriptPath.ConvertRelativePathToAbsolutePathForLocalFile(),
                        arguments: _input.Arguments, logFile,
                        message => context.Logger.LogInfo(message)).ConfigureAwait(false);

                // Exit code 0 counts as success. Any other code, for example 3, returns Fail with
                // "Finished with 3: " followed by the output, rather than throwing.
                if (commandResult.ExitCode == 0)
                {
                    context.Logger.LogInfo(message: "Finished successfully");
                }
                else
                {
                    context.Logger.LogError($"Finished with {commandResult.ExitCode}: {commandResult.Output}");
                    return BackgroundOperationResult.Fail($"Finished with {commandResult.ExitCode}: {commandResult.Output}");
                }
            }
            else
            {
                // No log file is passed on this path, so the output is reported only through the
                // message callback and the command result.
                var commandResult = await _runner.RunFileOnWindowsSystemWithHangupAsync(
                        scriptPath: _input.ScriptPath.ConvertRelativePathToAbsolutePathForLocalFile(),
                        arguments: _input.Arguments, logFile: null,
                        message => context.Logger.LogInfo(message))
                    .ConfigureAwait(false);

                if (commandResult.ExitCode == 0)
                {
                    context.Logger.LogInfo(message: "Finished successfully");
                }
                else
                {
                    context.Logger.LogError($"Finished with {commandResult.ExitCode}: {commandResult.Output}");
                    return BackgroundOperationResult.Fail($"Finished with {commandResult.ExitCode}: {commandResult.Output}");
                }
            }

            return BackgroundOperationResult.Success();
        }
        catch (Exception exception)
        {
            // The injected logger gets a structured template with TaskName, while the context
            // logger gets a concatenated string. The bare throw keeps the original stack trace.
            _logger.LogError(exception, message: "Windows script delayed task failed: {TaskName}",
                _input.Name);
            context.Logger.LogError(exception, message: "Windows script delayed task failed: " + _input.Name);
            throw;
        }
    }
}
