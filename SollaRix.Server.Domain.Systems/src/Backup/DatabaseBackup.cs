/*
 * Backs up and restores the database, lists candidate backup locations and existing backup files,
 * and serves a backup file for download. Each handler picks a Linux or Windows path from the
 * runtime OS. On Linux, scripts and commands run on the host over SSH, with credentials built from
 * the request and the admin settings. On Windows, scripts run through the host script runner.
 * Backup and restore are not run inline: they are queued as background jobs, and the scheduler's
 * result is returned as accepted. Download first runs the locations query as a child query and
 * opens the file only when its full path lies under one of the returned locations.
 */
using System.IO;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Backup;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.MaintenanceTasks;
using SollaRix.Server.Domain.Systems.ScriptRunner;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Systems.Backup;

public class DatabaseBackup : IDatabaseBackup,
    ICommandHandler<BackupDatabaseCommand>,
    ICommandHandler<RestoreDatabaseCommand>,
    ISingleQueryHandler<GetPossibleBackupDirectories, PotentialBackupLocations>,
    ISingleQueryHandler<GetBackupFiles, BackupFiles>,
    ISingleQueryHandler<DownloadBackupFile, FileQueryResult>
{
    private const string MountAllScriptPath = "scripts/linux/backup/mount-all.sh";
    private const string LinuxBackupScriptPath = "scripts/linux/backup/backup.sh";
    private const string WindowsBackupScriptPath = "scripts/windows/backup/Backup-Database.ps1";
    private const string LinuxRestoreScriptPath = "scripts/linux/backup/restore.sh";
    private const string WindowsRestoreScriptPath = "scripts/windows/backup/Restore-Database.ps1";
    private const string GetPossibleBackupLocationScriptPath = "scripts/linux/backup/get-backup-locations.sh";
    private const string GetPossibleBackupLocationScriptPathWindows = "scripts/windows/backup/Get-BackupLocations.ps1";
    private const string GetBackupFilesScriptPathWindows = "scripts/windows/backup/Get-BackupFiles.ps1";


    private readonly ILogger<DatabaseBackup> _logger;
    private readonly Func<SSHRunnerConfig, ISSHRunner> _sshRunnerFactory;
    private readonly IBackgroundJobScheduler _backgroundJobScheduler;
    private readonly IServerAdminSettings _serverAdminSettings;
    private readonly ICommandExecutor _commandExecutor;
    private readonly IHostScriptRunner _hostScriptRunner;

    public DatabaseBackup(
        ILogger<DatabaseBackup> logger,
        Func<SSHRunnerConfig, ISSHRunner> sshRunnerFactory,
        IBackgroundJobScheduler backgroundJobScheduler,
        IServerAdminSettings serverAdminSettings,
        ICommandExecutor commandExecutor,
        IHostScriptRunner hostScriptRunner)
    {
        _logger = logger;
        _sshRunnerFactory = sshRunnerFactory;
        _backgroundJobScheduler = backgroundJobScheduler;
        _serverAdminSettings = serverAdminSettings;
        _commandExecutor = commandExecutor;
        _hostScriptRunner = hostScriptRunner;
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<BackupDatabaseCommand> context)
    {
        var c = context.Command;

        try
        {
            if (IsLinux())
            {
                // ShutdownSystem goes to the Linux job twice: as the script's first argument (the
                // word with-shutdown or no-shutdown, followed by the directory) and as the job
                // input's boolean flag. The Windows job gets only the directory, with the flag
                // fixed to false.
                var bResult = await _backgroundJobScheduler
                    .CreateAndQueueScriptTaskAsyncAsOperationAsync(
                        new ScriptOverSshBackgroundJobInput("Database Backup", LinuxBackupScriptPath,
                            [c.ShutdownSystem ? "with-shutdown" : "no-shutdown", c.DirectoryPath], c.ShutdownSystem,
                            CreateSshConfig(c.RootPassword), "backup"))
                    .ConfigureAwait(false);

                return AcceptedCommandResult.Accept(bResult);
            }

            var wResult = await _backgroundJobScheduler
                .CreateAndQueueScriptTaskAsyncAsOperationAsync(
                    new ScriptOnWindowsHostBackgroundJobInput("Database Backup", WindowsBackupScriptPath,
                        [c.DirectoryPath], false, "backup")).ConfigureAwait(false);

            return AcceptedCommandResult.Accept(wResult);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception during database backup.");
            // The exception is logged and then rethrown with its stack intact, so the command
            // pipeline still sees the failure.
            throw;
        }
    }

    private static bool IsLinux()
    {
        return OperatingSystem.IsLinux();
    }

    public async Task<ICommandResult> HandleAsync(CommandContext<RestoreDatabaseCommand> context)
    {
        var c = context.Command;

        try
        {
            if (IsLinux())
            {
                // Restore passes true for the job flag on both platforms, whatever the command
                // holds. The only script argument is the backup file path.
                var bResult = await _backgroundJobScheduler
                    .CreateAndQueueScriptTaskAsyncAsOperationAsync(
                        new ScriptOverSshBackgroundJobInput("Restore Backup", LinuxRestoreScriptPath, [c.FilePath],
                            true,
                            CreateSshConfig(c.RootPassword), "restore"))
                    .ConfigureAwait(false);

                return AcceptedCommandResult.Accept(bResult);
            }

            var wResult = await _backgroundJobScheduler.CreateAndQueueScriptTaskAsyncAsOperationAsync(
                new ScriptOnWindowsHostBackgroundJobInput("Restore Backup", WindowsRestoreScriptPath, [c.FilePath],
                    true, "restore")).ConfigureAwait(false);

            return AcceptedCommandResult.Accept(wResult);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception during database restore.");
            throw;
        }
    }

    public async Task<SingleResult<PotentialBackupLocations>> HandleAsync(
        QueryContext<GetPossibleBackupDirectories> context)
    {
        var c = context.Query;

        try
        {
            if (IsLinux())
            {
                return await GetLinuxBackupLocationsAsync(c).ConfigureAwait(false);
            }

            return await GetWindowsBackupLocationsAsync(c).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception during fetching possible backup paths.");
            throw;
        }
    }

    private async Task<PotentialBackupLocations> GetLinuxBackupLocationsAsync(
        GetPossibleBackupDirectories request)
    {
        var sshRunner = CreateSshRunner(request.RootPassword);
        // The mount script and the locations script run on the same runner, one after the other.
        // If the mount fails, an exception is thrown and the locations script is never started.
        var mountResult = await sshRunner
            .RunScriptOnHostAsync(MountAllScriptPath)
            .ConfigureAwait(false);

        if (!mountResult.Success)
        {
            _logger.LogError("Mounting before fetching possible backup paths failed: {Error}", mountResult.Error);
            throw new Exception("Error mounting before fetching possible backup paths: " + mountResult.Error);
        }

        var result = await sshRunner
            .RunScriptOnHostAsync(GetPossibleBackupLocationScriptPath)
            .ConfigureAwait(false);

        if (!result.Success)
        {
            _logger.LogError("Fetching possible backup paths failed: {Error}", result.Error);
            throw new Exception("Error fetching possible backup paths: " + result.Error);
        }

        // Output is split on newlines with empty lines dropped, and each line is split on tabs.
        // Field 0 is the drive, field 2 the hardware name, and fields 3 and 4 the total and free
        // sizes; field 1 is ignored. Short lines take the defaults given here. Sizes are
        // multiplied by 1024, so "sdb1\tx\tDisk\t1000\t500" gives total 1024000 and free 512000.
        // Note that the constructor takes free before total.
        return new PotentialBackupLocations(result.Output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(
            line =>
            {
                var segments = line.Split('\t');

                var drive = segments.GetByIndexOrDefault(0, "n/a");
                var hardwareName = segments.GetByIndexOrDefault(2, "n/a");
                var total = segments.GetByIndexOrDefault(3, "0").ToLongWithDefault(0) * 1024;
                var free = segments.GetByIndexOrDefault(4, "0").ToLongWithDefault(0) * 1024;

                return new PotentialBackupLocation(drive, hardwareName, free, total);
            }).ToArray());
    }

    private async Task<PotentialBackupLocations> GetWindowsBackupLocationsAsync(GetPossibleBackupDirectories request)
    {
        var result = await _hostScriptRunner.RunFileOnWindowsSystemWithHangupAsync(
            GetPossibleBackupLocationScriptPathWindows.ConvertRelativePathToAbsolutePathForLocalFile()).ConfigureAwait(false);

        // The script prints a serialized array. A null parse becomes an empty array, so this path
        // yields no locations rather than an error, unlike the Windows file listing below. Folder
        // becomes the location, the Drive field is unused, and sizes are scaled by 1024 as on
        // Linux.
        var locations = result.Output.DeserializeWithApplicationOptions<PotentialBackupLocationDriveInfo[]>();
        locations ??= [];
        
        return new PotentialBackupLocations(locations.Select(drive => new PotentialBackupLocation(
                drive.Folder,
                drive.HardwareName,
                drive.FreeSpace * 1024,
                drive.TotalSize * 1024))
            .ToArray());
    }

    private ISSHRunner CreateSshRunner(string rootPassword)
    {
        var config = CreateSshConfig(rootPassword);
        return _sshRunnerFactory(config);
    }

    private SSHRunnerConfig CreateSshConfig(string rootPassword)
    {
        // The user always comes from the admin settings. A null, empty or whitespace request
        // password falls back to the settings password.
        return new SSHRunnerConfig(ServerConstants.Hostname,
            _serverAdminSettings.User,
            string.IsNullOrWhiteSpace(rootPassword) ? _serverAdminSettings.Password : rootPassword);
    }

    public async Task<SingleResult<BackupFiles>> HandleAsync(
        QueryContext<GetBackupFiles> context)
    {
        var c = context.Query;

        try
        {
            if (IsLinux())
            {
                return await GetBackupFilesLinuxAsync(c).ConfigureAwait(false);
            }

            return await GetBackupFilesWindowsAsync(c).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Exception during fetching backup files.");
            throw;
        }
    }

    private async Task<BackupFiles> GetBackupFilesLinuxAsync(GetBackupFiles request)
    {
        var sshRunner = CreateSshRunner(request.RootPassword);

        // The directory is wrapped in single quotes, and each embedded quote becomes '\'' (close,
        // escaped quote, reopen), so the shell sees one literal word. For example, a/b'c becomes
        // 'a/b'\''c'. A null directory becomes ''.
        var quotedDirectory = "'" + (request.DirectoryPath ?? "").Replace("'", "'\\''") + "'";
        // find lists only regular files directly inside the directory whose names end in .el-bak,
        // printing each as the path, a tab, and the size in bytes. Errors are discarded, and ||
        // true makes the command succeed even for a missing directory, so that case returns an
        // empty list instead of reaching the error branch below.
        var cmd =
            $"find {quotedDirectory} -maxdepth 1 -type f -name '*.el-bak' -printf '%p\\t%s\\n' 2>/dev/null || true";
        var result = await sshRunner.RunCommandOnHostAsync(cmd).ConfigureAwait(false);

        if (!result.Success)
        {
            _logger.LogError("Fetching backup files failed: {Error}", result.Error);
            throw new Exception("Error fetching backup files: " + result.Error);
        }

        // Each line becomes a path and a byte size from find's %s. Unlike the location sizes,
        // these are not scaled.
        return new BackupFiles(result.Output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line =>
        {
            var segments = line.Split('\t');

            var fullName = segments.GetByIndexOrDefault(0, "n/a");
            var size = segments.GetByIndexOrDefault(1, "0").ToLongWithDefault(0);

            return new BackupFile(fullName, size);
        }).ToArray());
    }

    private async Task<BackupFiles> GetBackupFilesWindowsAsync(GetBackupFiles request)
    {
        var result =
            await _hostScriptRunner
                .RunFileOnWindowsSystemWithHangupAsync(
                    GetBackupFilesScriptPathWindows.ConvertRelativePathToAbsolutePathForLocalFile() ?? "",
                    [request.DirectoryPath]).ConfigureAwait(false);

        // Here a null parse is treated as a failure and throws, whereas the locations query falls
        // back to an empty list.
        var backupFiles = result.Output.DeserializeWithApplicationOptions<BackupFileFromScript[]>();
        if (backupFiles == null)
        {
            throw new Exception("Failed to parse backup files from script output.");
        }

        return new BackupFiles(backupFiles.Select(line => new BackupFile(line.FullName, line.Size)).ToArray());
    }

    /// <summary>
    /// Shapes of the objects the Windows scripts print, deserialized directly from their output.
    /// </summary>
    public record PotentialBackupLocationDriveInfo(string Folder, string Drive, string HardwareName,
        long TotalSize, long FreeSpace);

    public record BackupFileFromScript(string FullName, long Size);

    /// <summary>
    /// The directory is normalized and given a trailing separator, so /mnt/b does not match
    /// /mnt/bx/file: the root becomes /mnt/b/, which /mnt/bx/file does not start with. Matching is
    /// case-sensitive on Linux and case-insensitive elsewhere. fullPath must already be a full
    /// path.
    /// </summary>
    private static bool IsInsideDirectory(string fullPath, string directory)
    {
        var root = Path.GetFullPath(directory);
        if (!root.EndsWith(Path.DirectorySeparatorChar))
        {
            root += Path.DirectorySeparatorChar;
        }

        return fullPath.StartsWith(root, IsLinux() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
    }

    public async Task<SingleResult<FileQueryResult>> HandleAsync(QueryContext<DownloadBackupFile> context)
    {
        var query = context.Query;
        
        // The child query is built without arguments, so it carries none of this request's values.
        var commonPathsResult = await _commandExecutor.ExecuteChildQueryAsync<GetPossibleBackupDirectories, SingleResult<PotentialBackupLocations>>(new GetPossibleBackupDirectories(), context).ConfigureAwait(false);
        // GetFullPath resolves relative segments before the check, so /mnt/b/../etc/x is tested as
        // /mnt/etc/x.
        var fullPath = Path.GetFullPath(query.FilePath);
        // The check throws in two cases: when the child result is null (the ?. yields null, which
        // is not equal to false) and when no location contains the path, which includes an empty
        // location list. It passes only if at least one location's Path contains the full path.
        if (commonPathsResult.Result?.Locations.All(p => !IsInsideDirectory(fullPath, p.Path)) != false)
        {
            throw new Exception($"{fullPath} is in a not allowed backup folder");
        }
        
        // FileShare.ReadWrite lets the file be read while other handles have it open for writing.
        // The stream is not disposed here; it is handed to FileQueryResult.
        var stream = new FileStream(query.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new FileQueryResult(stream, Path.GetFileName(query.FilePath), "application/octet-stream");
    }
}
