/*
 * Handles log-related commands and queries: reading and changing the live log level, fetching a
 * single file over SSH, and bundling recent logs into a zip. The level is read and written only
 * through the two injected delegates, so this class holds no level state of its own. The zip
 * handler writes to a temporary file and reopens it as a stream that deletes the file on close. On
 * non-Windows hosts it also downloads two host logs over SSH through the same helper the SSH file
 * query uses.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Logs;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using System.IO.Compression;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using Serilog.Events;

namespace SollaRix.Server.Domain.Systems.Logging;

public class LoggingService : ILoggingService
{
    private readonly IServerSettings _serverSettings;
    /// <summary>
    /// Getter and setter for the level of the running logger; every level query and change goes
    /// through these two delegates.
    /// </summary>
    private readonly Func<LogEventLevel> _getLogLevel;
    private readonly Action<LogEventLevel> _setLogLevel;
    /// <summary>
    /// Builds a fresh SSH runner for each download; every connection uses the admin credentials
    /// from settings.
    /// </summary>
    private readonly Func<SSHRunnerConfig, ISSHRunner> _sshRunnerFactory;
    private readonly IServerAdminSettings _serverAdminSettings;

    /// <summary>
    /// Only files in the log directory whose names start with this prefix are offered for download.
    /// </summary>
    private const string LogFilePrefix = "server-";

    public LoggingService(IServerSettings serverSettings, Func<LogEventLevel> getLogLevel,
        Action<LogEventLevel> setLogLevel, Func<SSHRunnerConfig, ISSHRunner> sshRunnerFactory,
        IServerAdminSettings serverAdminSettings)
    {
        _serverSettings = serverSettings;
        _getLogLevel = getLogLevel;
        _setLogLevel = setLogLevel;
        _sshRunnerFactory = sshRunnerFactory;
        _serverAdminSettings = serverAdminSettings;
    }
    

    public Task<SingleResult<string>> HandleAsync(
        QueryContext<GetLogLevelQuery> context)
    {
        // Returns the level's enum name, such as "Information", as the query result.
        return Task.FromResult(_getLogLevel().ToString().ToSingleResult());
    }

    public Task<ICommandResult> HandleAsync(
        CommandContext<SetLogLevelCommand> context)
    {
        var command = context.Command;
        LogEventLevel newLevel;
        // Maps the contract's LogLevel one-to-one onto Serilog's LogEventLevel; any value outside
        // the six listed cases throws before the level is changed.
        switch (command.Level)
        {
            case LogLevel.Verbose:
                newLevel = LogEventLevel.Verbose;
                break;
            case LogLevel.Debug:
                newLevel = LogEventLevel.Debug;
                break;
            case LogLevel.Information:
                newLevel = LogEventLevel.Information;
                break;
            case LogLevel.Warning:
                newLevel = LogEventLevel.Warning;
                break;
            case LogLevel.Error:
                newLevel = LogEventLevel.Error;
                break;
            case LogLevel.Fatal:
                newLevel = LogEventLevel.Fatal;
                break;
            default:
                throw new ArgumentOutOfRangeException(command.Level.ToString());
        }

        // The change applies at once through the injected setter.
        _setLogLevel(newLevel);

        return Task.FromResult(CommandResult.Ok());
    }


    public async Task<SingleResult<FileQueryResult>> HandleAsync(
        QueryContext<GetLastLogsQuery> context)
    {
        var query = context.Query;
        var cancellationToken = context.CancellationToken;
        var logFilesPath = _serverSettings.LogFilePath;

        var logDirectory = new DirectoryInfo(logFilesPath);
        // Sorts oldest to newest and keeps the last FileCount entries, so FileCount 2 with five
        // matching files yields the two most recently written. A FileCount of zero or less yields
        // no server files.
        var latestLogFiles =
            logDirectory.GetFiles(LogFilePrefix + "*").OrderBy(item => item.LastWriteTime).TakeLast(query.FileCount);

        // Random name in the temp folder, so concurrent requests never write to the same zip.
        var zipFile = Path.Join(Path.GetTempPath(), Path.GetRandomFileName());
        var zipStream = new FileStream(zipFile, FileMode.Create);
        await using (zipStream.ConfigureAwait(false))
        {
            // Declared inside the block so the archive is disposed first, writing its central
            // directory, and only then is the underlying stream closed by the enclosing block.
            using var archive = new ZipArchive(zipStream, ZipArchiveMode.Create);
            // The host logs are fetched only when the server is not running on Windows.
            if (!OperatingSystem.IsWindows())
            {
                var sshCommandLogResponse = await GetSshFileAsync(new SSHFileQuery("/tmp/el-cell-" + _serverAdminSettings.User + 
                                                                                   "-evvaro/nohup.log", true), cancellationToken).ConfigureAwait(false);
                var aptLogResponse = await GetSshFileAsync(new SSHFileQuery("/var/log/apt/term.log", false), cancellationToken).ConfigureAwait(false);

                // If a download returned no stream or no filename, AddToZipAsync skips that entry,
                // so a missing host log just leaves it out of the zip.
                await AddToZipAsync(archive, sshCommandLogResponse.Stream, sshCommandLogResponse.Filename, null, cancellationToken).ConfigureAwait(false);
                await AddToZipAsync(archive, aptLogResponse.Stream, aptLogResponse.Filename, null, cancellationToken).ConfigureAwait(false);
            }
            
            foreach (var file in latestLogFiles)
            {
                // Skips files that were listed but no longer exist by the time they are opened.
                if (File.Exists(file.FullName))
                {
                    // open with shared read so logging can continue
                    await using var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    await AddToZipAsync(archive, fs, file.Name, file.LastWriteTime, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        // Reopens the finished zip for the caller. Because of DeleteOnClose, the temp file is
        // removed once the caller disposes the returned stream.
        var zipBytes = new FileStream(zipFile, FileMode.Open, FileAccess.Read, FileShare.None, bufferSize: 4096, FileOptions.DeleteOnClose);
        // The download name carries the current local date in yyyy-MM-dd form.
        return new FileQueryResult(zipBytes, $"server-logfiles-{DateTime.Now:yyyy-MM-dd}.zip", "application/octet-stream");
    }

    private static async Task AddToZipAsync(
        ZipArchive zipArchive,
        Stream? fs,
        string? fileName,
        DateTimeOffset? writeTime,
        CancellationToken cancellationToken)
    {
        // Lets callers pass a failed SSH download straight through; in that case no entry is
        // created.
        if (fs == null || fileName == null)
        {
            return;
        }
        var entry = zipArchive.CreateEntry(fileName);
        // Server log files keep their own write time, while SSH downloads, which pass null, are
        // stamped with the current time.
        entry.LastWriteTime = writeTime ?? DateTimeOffset.Now;

        // This method takes ownership of the source stream and disposes it after copying, so
        // callers must not reuse it.
        await using (fs.ConfigureAwait(false))
        {
            var entryStream = entry.Open();
            await using (entryStream.ConfigureAwait(false))
            {
                await fs.CopyToAsync(entryStream, cancellationToken).ConfigureAwait(false);
            }
        }
    }


    public async Task<SingleResult<SSHFileResponse>> HandleAsync(
        QueryContext<SSHFileQuery> context)
    {
        var query = context.Query;
        var cancellationToken = context.CancellationToken;
        return await GetSshFileAsync(query, cancellationToken).ConfigureAwait(false);
    }

    private async Task<SSHFileResponse> GetSshFileAsync(SSHFileQuery query, CancellationToken cancellationToken)
    {
        // Always logs in with the stored admin password, unlike the factory reset, which can take
        // a password from the command.
        var sshRunnerConfig = new SSHRunnerConfig(Hostname: ServerConstants.Hostname, User: _serverAdminSettings.User,
            Password: _serverAdminSettings.Password);
        return await _sshRunnerFactory.Invoke(sshRunnerConfig).DownloadFileAsync(
                query.RemoteFile, query.FileHasReadPermissions)
            .ConfigureAwait(false);
    }
}
