/*
 * Handles the vacuum-database command by first asking the maintenance helper whether there is
 * enough disk space, then queueing the full-vacuum script as a background operation and returning
 * that operation as an accepted result. The caller tracks the operation rather than waiting for
 * the vacuum itself. On Linux the script runs over SSH using the admin credentials from settings.
 * On any other OS it runs directly on the Windows host. Exceptions are logged and turned into
 * failed command results instead of propagating.
 */
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Databases;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server;
using SollaRix.Server.Utils.Server.Database;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Systems.Databases
{
    public class DatabaseMaintenanceService : IDatabaseMaintenanceService, ICommandHandler<VacuumDatabaseCommand>
    {
        /// <summary>
        /// Script paths are relative and are handed to the background scheduler as given.
        /// </summary>
        private const string LinuxFullVacuumScriptPath = "scripts/linux/database/vacuum.sh";
        private const string WindowsFullVacuumScriptPath = "scripts/windows/database/Vacuum.ps1";

        private readonly IBackgroundJobScheduler _backgroundJobScheduler;
        private readonly IDatabaseMaintenanceHelper _databaseMaintenanceHelper;
        /// <summary>
        /// Supplies the SSH user and the fallback password used in CreateSshConfig.
        /// </summary>
        private readonly IServerAdminSettings _serverAdminSettings;
        private readonly ILogger<DatabaseMaintenanceService> _logger;


        public DatabaseMaintenanceService(
            IDatabaseMaintenanceHelper databaseMaintenanceHelper,
            IBackgroundJobScheduler backgroundJobScheduler,
            IServerAdminSettings serverAdminSettings,
            ILogger<DatabaseMaintenanceService> logger)
        {
            _databaseMaintenanceHelper = databaseMaintenanceHelper;
            _backgroundJobScheduler = backgroundJobScheduler;
            _serverAdminSettings = serverAdminSettings;
            _logger = logger;
        }

        public async Task<ICommandResult> HandleAsync(CommandContext<VacuumDatabaseCommand> context)
        {
            var parameter = context.Command;
            var transaction = context.Transaction;

            try
            {
                // A non-blank return is a message explaining why the vacuum cannot run, while a
                // null or blank return means the space check passed.
                string spaceCheckResult = _databaseMaintenanceHelper.CheckDiskSpaceForVacuumFull(transaction);

                if (!spaceCheckResult.IsNullOrWhiteSpace())
                {
                    // Returns before anything is queued, so a failed space check never starts the
                    // script.
                    return CommandResult.CustomFail(spaceCheckResult);
                }

                try
                {
                    // Every non-Linux OS takes the Windows branch.
                    if (OperatingSystem.IsLinux())
                    {
                        // The await only covers creating and queueing the job, and the vacuum
                        // itself runs later under the returned operation.
                        var operation = await _backgroundJobScheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(
                            new ScriptOverSshBackgroundJobInput(
                                "Vacuum Database",
                                LinuxFullVacuumScriptPath,
                                [],
                                true,
                                CreateSshConfig(parameter.RootPassword),
                                "vacuum"))
                            .ConfigureAwait(false);
                        return AcceptedCommandResult.Accept(operation);
                    }
                    else // Windows
                    {
                        // The Windows input carries no SSH config, and "-CheckService=1" is passed
                        // to the script unchanged.
                        var operation = await _backgroundJobScheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(
                            new ScriptOnWindowsHostBackgroundJobInput(
                                "Vacuum Database",
                                WindowsFullVacuumScriptPath,
                                ["-CheckService=1"],
                                true,
                                "vacuum"))
                            .ConfigureAwait(false);
                        return AcceptedCommandResult.Accept(operation);
                    }
                }
                catch (Exception ex)
                {
                    // Only exceptions from queueing are logged here; a failure in the space check
                    // skips this log and goes straight to the outer catch.
                    _logger.LogError(ex, "Exception during database vacuum.");
                    throw;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either stage become a failed result, so the caller always
                // receives a command result.
                return CommandResult.Fail(ex, "Database vacuum operation failed");
            }
        }

        /// <summary>
        /// Connects to ServerConstants.Hostname as the configured admin user. A null, empty or
        /// whitespace rootPassword falls back to the configured password, so a command supplying "
        /// " behaves like one supplying nothing.
        /// </summary>
        private SSHRunnerConfig CreateSshConfig(string rootPassword)
        {
            return new SSHRunnerConfig(
                ServerConstants.Hostname,
                _serverAdminSettings.User,
                String.IsNullOrWhiteSpace(rootPassword) ? _serverAdminSettings.Password : rootPassword);
        }
    }
}
