/*
 * Queues a server restart as a background job and reports how it went by reading the restart log.
 * On Windows the job runs a local PowerShell script. Elsewhere it runs a shell script over SSH to
 * the server host, using the command's root password or, when that is empty, the configured admin
 * password. ScriptBaseName is passed both to the jobs and to the log path factory, so the log
 * query looks under the same name the jobs were given.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Systems;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Domain.Systems.ScriptRunner;

namespace SollaRix.Server.Domain.Systems.ServerRestart;

public class ServerRestartService : IServerRestartService
{
  /// <summary>
  /// Shared by both job inputs and the log query; keeping one constant keeps them on the same name.
  /// </summary>
  private const string ScriptBaseName = "restart";

  private readonly ILogger<ServerRestartService> _logger;
  private readonly IServerAdminSettings _serverAdminSettings;
  private readonly ILogFilePathFactory _logFilePathFactory;
  private readonly IBackgroundJobScheduler _scheduler;

  public ServerRestartService(
    ILogger<ServerRestartService> logger,
    IServerAdminSettings serverAdminSettings,
    ILogFilePathFactory logFilePathFactory,
    IBackgroundJobScheduler scheduler)
  {
    _logger = logger;
    _serverAdminSettings = serverAdminSettings;
    _logFilePathFactory = logFilePathFactory;
    _scheduler = scheduler;
  }

  public async Task<ICommandResult> HandleAsync(CommandContext<ServerRestartCommand> context)
  {
    var command = context.Command;
    try
    {
      if (OperatingSystem.IsWindows())
      {
        // The queued job is handed back as accepted instead of being awaited, so the caller gets a
        // result before the restart itself runs.
        var job = await _scheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(new ScriptOnWindowsHostBackgroundJobInput("Server Restart", @"scripts\restart_win.ps1", Array.Empty<string>(), true, ScriptBaseName)).ConfigureAwait(false);
        return AcceptedCommandResult.Accept(job);
      }

      // A null or empty RootPassword falls back to the admin password from settings.
      var sshConfig = CreateSshRunnerConfig(command.RootPassword);
      var jobLinux = await _scheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(new ScriptOverSshBackgroundJobInput("Server Restart", @"scripts/restart.sh", Array.Empty<string>(), true, sshConfig, ScriptBaseName)).ConfigureAwait(false);
      return AcceptedCommandResult.Accept(jobLinux);
    }
    catch (Exception e)
    {
      // A failure to queue is logged and returned as a failed result, not rethrown.
      _logger.LogError(e, "Server restart failed");
      return CommandResult.Fail(e, "Server restart failed");
    }
  }

  public async Task<SingleResult<GetRestartLogResponse>> HandleAsync(QueryContext<GetRestartLogQuery> context)
  {
    var cancellationToken = context.CancellationToken;
    try
    {
      var logFile = _logFilePathFactory.GenerateLogFilePath(ScriptBaseName);
      // A missing log means the restart has produced no output yet, so the response reports not
      // successful with a hint.
      if (!File.Exists(logFile.Path))
      {
        return new GetRestartLogResponse(false, $"{logFile} does not exist, seems like restart script has not been started");
      }

      var log = await File.ReadAllTextAsync(logFile.Path, cancellationToken).ConfigureAwait(false);
      // Success is judged only by this marker text appearing anywhere in the log; on failure the
      // whole log is returned so the caller sees the script output.
      var success = log.Contains("Restart successful");
      var message = success ? "Server restart successful" : log;
      return new GetRestartLogResponse(success, message);
    }
    catch (Exception e)
    {
      _logger.LogError(e, "An exception occurred while get last restart log");
      return new GetRestartLogResponse(false, "An exception occurred while get last restart log: " + e.Message);
    }
  }

  /// <summary>
  /// Uses IsNullOrEmpty, so a whitespace-only password is passed through unchanged.
  /// </summary>
  private SSHRunnerConfig CreateSshRunnerConfig(string rootPw) =>
    new(ServerConstants.Hostname, _serverAdminSettings.User, string.IsNullOrEmpty(rootPw) ? _serverAdminSettings.Password : rootPw);
}
