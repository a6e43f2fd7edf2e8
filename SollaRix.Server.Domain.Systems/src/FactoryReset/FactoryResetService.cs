/*
 * Starts a factory reset as a background script job and returns right away with the queued
 * operation rather than waiting for the reset to finish. On Windows it queues a local PowerShell
 * script. On other systems it queues a shell script that runs over SSH on
 * ServerConstants.Hostname. Both jobs are marked to keep running after the application shuts down
 * and to log under the "reset" base name. Only errors raised while queueing are reported here as a
 * failed result; errors inside the script show up later in the operation's own log.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Resets;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Server.SSHScriptRunner;

namespace SollaRix.Server.Domain.Systems.FactoryReset;

public class FactoryResetService : IFactoryResetService
{
    private readonly IBackgroundJobScheduler _scheduler;
    private readonly ILogger<FactoryResetService> _logger;
    private readonly IServerAdminSettings _serverAdminSettings;

    /// <summary>
    /// Base name for the script log; LogFilePathFactory turns it into a dated file such as
    /// reset-yyyyMMdd.log.
    /// </summary>
    private const string ScriptBaseName = "reset";
    public FactoryResetService(ILogger<FactoryResetService> logger, IServerAdminSettings serverAdminSettings, IBackgroundJobScheduler scheduler)
    {
        _logger = logger;
        _serverAdminSettings = serverAdminSettings;
        _scheduler = scheduler;
    }

    public async Task<ICommandResult> HandleAsync(
        CommandContext<FactoryResetCommand> context)
    {
        var command = context.Command;
        try
        {
            // The check is made at run time, so the host's operating system alone picks which
            // script and job type are queued.
            if (OperatingSystem.IsWindows())
            {
                return AcceptedCommandResult.Accept(
                    await _scheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(new ScriptOnWindowsHostBackgroundJobInput(
                        Name: "Factory Reset", ScriptPath: @"scripts\reset_win.ps1", Arguments: Array.Empty<string>(),
                        ContinueAfterApplicationShutdown: true,
                        LogFileName: ScriptBaseName
                    )).ConfigureAwait(false));                
            }
            return AcceptedCommandResult.Accept(
                await _scheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(new ScriptOverSshBackgroundJobInput(
                    Name: "Factory Reset", ScriptPath: @"scripts/reset.sh", Arguments: Array.Empty<string>(),
                    ContinueAfterApplicationShutdown: true, Config: CreateSshRunnerConfig(command), LogName: ScriptBaseName
                )).ConfigureAwait(false));
        }
        catch (Exception exception)
        {
            // Reached only if building or queueing the job throws; a script that later exits with
            // a nonzero code does not come back here.
            _logger.LogError(exception, message: "Factory reset failed");
            return CommandResult.Fail(exception, message: "Factory reset failed");
        }
    }
    
    /// <summary>
    /// The SSH login always uses the admin user from settings. The password comes from the
    /// command's RootPassword when it is non-empty; when it is null or empty, the stored admin
    /// password is used.
    /// </summary>
    private SSHRunnerConfig CreateSshRunnerConfig(FactoryResetCommand command)
    {
        return new SSHRunnerConfig(Hostname: ServerConstants.Hostname, User: _serverAdminSettings.User,
            Password: string.IsNullOrEmpty(command.RootPassword) ? _serverAdminSettings.Password : command.RootPassword);
    }
}
