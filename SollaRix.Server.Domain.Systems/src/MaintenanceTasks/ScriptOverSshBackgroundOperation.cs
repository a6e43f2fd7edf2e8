/*
 * Runs a script on a remote host over SSH as a background operation. The runner comes from a
 * factory and receives a copy of the input config whose Log callback writes to this run's context
 * logger. ContinueAfterApplicationShutdown is passed through as the nohup flag. An exit status of
 * zero gives Success and any other status gives Fail. Exceptions are logged to both loggers and
 * rethrown.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public sealed class ScriptOverSshBackgroundOperation: IBackgroundOperation
{
    private readonly ScriptOverSshBackgroundJobInput _input;
    private readonly Func<SSHRunnerConfig, ISSHRunner> _sshRunnerFactory;
    private readonly ILogger<ScriptOverSshBackgroundOperation> _logger;

    public Guid Id { get; } = Guid.NewGuid();
    public ScriptOverSshBackgroundOperation(ScriptOverSshBackgroundJobInput input, Func<SSHRunnerConfig, ISSHRunner> sshRunnerFactory, ILogger<ScriptOverSshBackgroundOperation> logger)
    {
        _input = input;
        _sshRunnerFactory = sshRunnerFactory;
        _logger = logger;
    }


    public string Description => _input.Name;

    public async Task<BackgroundOperationResult> RunAsync(IBackgroundOperationContext context)
    {
        try
        {
            // The with-expression builds a new config, so the stored _input.Config keeps its
            // original Log, and each run routes its messages to its own context.
            var sshRunner = _sshRunnerFactory.Invoke(_input.Config with {Log = message => context.Logger.LogInfo(message)});

            context.Logger.LogInfo(
                "Sending and starting script: " + _input.ScriptPath + " " + _input.Arguments.JoinBy(groupSeparator: " "));

            // The script path is resolved to an absolute local path before the call, and LogName
            // is handed on as the log file name.
            var sshRunnerResult = await sshRunner.RunScriptOnHostAsync(
                scriptPath: _input.ScriptPath.ConvertRelativePathToAbsolutePathForLocalFile(), applicationName: "evvaro",
                logFileName: _input.LogName, nohup: _input.ContinueAfterApplicationShutdown,
                arguments: _input.Arguments).ConfigureAwait(false);
            // Status 0 means success. Any other status, for example 2, returns Fail with "Finished
            // with 2: " followed by the output.
            if (sshRunnerResult.ExitStatus == 0)
            {
                context.Logger.LogInfo(message: "Finished successfully");
            }
            else
            {
                context.Logger.LogError($"Finished with {sshRunnerResult.ExitStatus}: {sshRunnerResult.Output}");
                return BackgroundOperationResult.Fail($"Finished with {sshRunnerResult.ExitStatus}: {sshRunnerResult.Output}");
            }

            return BackgroundOperationResult.Success();
        }
        catch (Exception exception)
        {
            // The failure is recorded in both loggers before the bare throw, which rethrows it
            // with its stack trace intact.
            _logger.LogError(exception, message: "SSH script delayed task failed: {TaskName}",
                _input.Name);
            context.Logger.LogError(exception, message: "SSH script delayed task failed: " + _input.Name);
            throw;
        }
    }
}
