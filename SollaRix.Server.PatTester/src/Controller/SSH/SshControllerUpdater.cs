/*
 * Updates a device controller over SSH and reports progress both to the local logger and to the
 * device's event log. An update runs in a fixed order. It first uploads a helper script that
 * prints the password for sudo -A, then uploads the update script with SFTP. It marks the script
 * executable, creates the log directory and runs the script as root, with its output appended to a
 * daily log file. It then deletes both scripts. Each command and each upload opens its own
 * connection and closes it afterwards, so no SSH session is shared between steps. Passwords are
 * masked in the command text written to the debug log.
 */
using System.Reflection;
using System.Security.Authentication;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Update;
using SollaRix.Server.Contract.Contexts.SystemContext.Services;
using SollaRix.Server.Contract.Logging;
using SollaRix.Server.PatTester.Tools;
using Microsoft.Extensions.Logging;
using Renci.SshNet;
using Renci.SshNet.Common;
using SollaRix.Server.Utils.Server.Extensions;

namespace SollaRix.Server.PatTester.Controller.SSH;

public class SshControllerUpdater : IControllerUpdater
{
    /// <summary>
    /// Relative to the directory of the entry assembly, not to the working directory;
    /// ConvertRelativePathToAbsolutePath resolves it.
    /// </summary>
    private const string SourceScriptFilePath = "scripts/update-controller-to-version.sh";
    private const string TargetUpdateScriptFilePath = "/tmp/scripts/update-controller-to-version.sh";

    /// <summary>
    /// sudo -A runs this script to get the password, so it must exist on the device before the sudo
    /// command runs.
    /// </summary>
    private const string TargetAskPwScriptFilePath = "/tmp/scripts/pw.sh";
    private const string LogPrefix = "Updating Device Controller: ";
    private const string ControllerRepository = "{0}://{1}:{2}/repository/controller";

    private readonly ILogger<SshControllerUpdater> _logger;
    private readonly IDeviceEventDispatcher _deviceEventDispatcher;
    private readonly INetworkService _networkService;
    private readonly SshConnectionConfig _config;

    public SshControllerUpdater(ILogger<SshControllerUpdater> logger, IDeviceEventDispatcher deviceEventDispatcher, INetworkService networkService, SshConnectionConfig config)
    {
        _logger = logger;
        _deviceEventDispatcher = deviceEventDispatcher;
        _networkService = networkService;
        _config = config;
    }

    /// <summary>
    /// Logging goes to two places. The local log entry gets the plain message, and the device event
    /// log entry gets it behind LogPrefix.
    /// </summary>
    private Task LogAsync(LogSeverity severity, string logMessage)
    {
        _logger.Log(severity.ToLogLevel(), "{DeviceId} -> DeviceLog {Message}", _config.DeviceId, logMessage);
        return _deviceEventDispatcher.AddLogAsync(_config.DeviceId, severity, LogPrefix + " " + logMessage);
    }

    public async Task<bool> UpdateDeviceAsync(Version version)
    {
        try
        {
            // This is thrown inside the try, but only SshAuthenticationException is caught, so the
            // argument exception reaches the caller unchanged.
            if (version == null)
            {
                throw new ArgumentNullException(nameof(version));
            }

            // Arg 2: List of available repositories separated by space: http://{IP_ADDRESS}:{PORT}/repository/controller
            var protocoll = _networkService.GetWebProtocol();
            var port = _networkService.GetWebPort();
            // Produces one repository URL for each valid IP address, joined with spaces. The
            // update script receives them as a single quoted argument.
            var repositories = string.Join(" ", _networkService.GetValidIpAddresses().Select(ip => string.Format(ControllerRepository, protocoll, ip, port)));
            // The file name suffix is the server's local date in yyyyMMdd form, so all updates on
            // one day append to the same file.
            string logFilePath = "/var/log/norravio/update-" + DateTime.Now.ToString("yyyyMMdd");

            _logger.LogDebug("{DeviceId} -> Updating device", _config.DeviceId);
            await UploadPasswordScriptAsync().ConfigureAwait(false);
            await UploadFileAsync(ConvertRelativePathToAbsolutePath(SourceScriptFilePath), TargetUpdateScriptFilePath).ConfigureAwait(false);

            await ExecuteOneCommandAsync($"chmod +x {TargetUpdateScriptFilePath}").ConfigureAwait(false);
            await ExecuteOneCommandAsync("mkdir -p /var/log/norravio").ConfigureAwait(false);
            await LogAsync(LogSeverity.Debug, "Log can be found here " + logFilePath).ConfigureAwait(false);

            // pipefail makes the pipeline's exit status fail when the update script fails, even
            // though tee runs last. |& also sends stderr to tee, and tee runs under sudo -A so
            // that it writes the log with root rights.
            bool successful = await ExecuteOneCommandAsync($"export SUDO_ASKPASS={TargetAskPwScriptFilePath} ; set -o pipefail ; sudo -A {TargetUpdateScriptFilePath} \"{version.ToString()}\" \"{repositories}\" |& sudo -A tee -a {logFilePath}").ConfigureAwait(false);
            // Cleanup runs whether the update succeeded or not. Its results are ignored, so a
            // failed deletion does not change the returned value.
            await DeletePasswordScriptAsync().ConfigureAwait(false);
            await DeleteFileAsync(TargetUpdateScriptFilePath).ConfigureAwait(false);

            if (!successful)
            {
                await LogAsync(LogSeverity.Error, "Update failed, please review the log " + logFilePath + " on the controller.").ConfigureAwait(false);
            }

            return successful;
        }
        catch (SshAuthenticationException e)
        {
            throw new AuthenticationException("Authentication failed, please check password.", e);
        }
    }

    public async Task<bool> IsPasswordValidAsync()
    {
        try
        {
            // A non-zero exit code throws a general exception, which the last catch logs and
            // rethrows. So false means only that authentication was rejected.
            if (await ExecuteOneCommandAsync("echo 'Test authentication'").ConfigureAwait(false))
            {
                return true;
            }
            throw new Exception("Authentication Test failed");
        }
        catch (SshAuthenticationException e)
        {
            _logger.LogDebug(e, "{DeviceId} -> Password is not valid", _config.DeviceId);
            return false;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{DeviceId} -> Error testing authentication", _config.DeviceId);
            throw;
        }
    }

    /// <summary>
    /// A new connection is made for every command. If Connect or the execution throws, "using"
    /// still disposes the client, but Disconnect is skipped.
    /// </summary>
    private async Task<bool> ExecuteOneCommandAsync(string command)
    {
        _logger.LogDebug("{DeviceId} -> Executing command {Command}", _config.DeviceId, ReplacePassword(command));
        using var client = new SshClient(CreateConnectionInfo());
        _logger.LogDebug("{DeviceId} -> Connecting to SSH", _config.DeviceId);
        client.Connect();
        var successful = await ExecuteCommandAndLogAsync(client, command).ConfigureAwait(false);
        _logger.LogDebug("{DeviceId} -> Disconnecting from SSH", _config.DeviceId);
        client.Disconnect();
        return successful;
    }

    private string ReplacePassword(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }
        // Without a password (none given, none configured) there is nothing to hide. The quoted
        // form is replaced first, so the whole quoted password is masked before the bare one is.
        return string.IsNullOrEmpty(_config.Password)
            ? text
            : text.Replace(QuoteForShell(_config.Password), "***").Replace(_config.Password, "***");
    }

    /// <summary>
    /// Wraps the value in single quotes and turns every inner quote into '\''; ab'c becomes
    /// 'ab'\''c'. Null becomes ''.
    /// </summary>
    private static string QuoteForShell(string value)
    {
        return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
    }

    /// <summary>
    /// Starts the command asynchronously and streams its output into the device log as Trace
    /// entries while it runs. The inner loop reads lines until the reader returns null. The outer
    /// loop then waits one second and repeats until the command has completed. So output is picked
    /// up in batches, and a command takes at least one second.
    /// </summary>
    private async Task<bool> ExecuteCommandAndLogAsync(SshClient client, string command)
    {
        if (string.IsNullOrWhiteSpace(command))
        {
            throw new ArgumentNullException(nameof(command));
        }

        await LogAsync(LogSeverity.Trace, "Executing command").ConfigureAwait(false);
        _logger.LogDebug("{DeviceId} -> Executing and logging command {Command}", _config.DeviceId, ReplacePassword(command));
        using var cmd = client.CreateCommand(command);
        _logger.LogDebug("{DeviceId} -> Executing command", _config.DeviceId);
        var result = cmd.BeginExecute();

        using var reader = new StreamReader(cmd.OutputStream);
        do
        {
            string output = await reader.ReadLineAsync().ConfigureAwait(false);
            if (output != null)
            {
                // Logged once for each batch that has output, before the batch's lines.
                await LogAsync(LogSeverity.Info, "Executing command ...").ConfigureAwait(false);
            }
            while (output != null)
            {
                var parts = output.Split("\n");
                foreach (var part in parts)
                {
                    await LogAsync(LogSeverity.Trace, part).ConfigureAwait(false);
                }
                output = await reader.ReadLineAsync().ConfigureAwait(false);
            }
            await Task.Delay(1000).ConfigureAwait(false);
        }
        while (!result.IsCompleted);
        _logger.LogDebug("{DeviceId} -> Command execution completed with exit code {ExitStatus}", _config.DeviceId, cmd.ExitStatus);

        // Only exit code 0 counts as success. Any other code, including a missing one, is a
        // failure.
        bool successful = cmd.ExitStatus == 0;
        if (successful)
        {
            await LogAsync(LogSeverity.Trace, "Execution successful").ConfigureAwait(false);
        }
        else
        {
            await LogAsync(LogSeverity.Debug, "Execution failed").ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(cmd.Error))
            {
                await LogAsync(LogSeverity.Debug, cmd.Error.Trim()).ConfigureAwait(false);
            }
        }
        // Remaining result text is logged at Debug after a successful run as well as after a
        // failed one.
        if (!string.IsNullOrWhiteSpace(cmd.Result))
        {
            await LogAsync(LogSeverity.Debug, cmd.Result.Trim()).ConfigureAwait(false);
        }

        return successful;
    }

    private ConnectionInfo CreateConnectionInfo() => new ConnectionInfo(
                _config.Host,
                _config.Port,
                _config.UserName,
                new PasswordAuthenticationMethod(_config.UserName, _config.Password));

    /// <summary>
    /// The heredoc delimiter is quoted, so the shell does not expand anything inside it. The
    /// password line stays exactly as QuoteForShell produced it, and chmod 700 limits access to the
    /// file owner. The result of the mkdir step is ignored; only the result of writing the script
    /// is returned.
    /// </summary>
    public async Task<bool> UploadPasswordScriptAsync()
    {
        _logger.LogDebug("{DeviceId} -> Uploading password script", _config.DeviceId);

        await ExecuteOneCommandAsync("mkdir -p /tmp/scripts").ConfigureAwait(false);
        return await ExecuteOneCommandAsync($"cat > {TargetAskPwScriptFilePath} << 'ASKPASS_EOF' && chmod 700 {TargetAskPwScriptFilePath}\n#!/bin/sh\necho {QuoteForShell(_config.Password)}\nASKPASS_EOF").ConfigureAwait(false);
    }

    public Task<bool> DeletePasswordScriptAsync()
    {
        _logger.LogDebug("{DeviceId} -> Deleting password script", _config.DeviceId);
        return DeleteFileAsync(TargetAskPwScriptFilePath);
    }

    public async Task UploadFileAsync(string sourceFilePath, string targetFilePath)
    {
        if (string.IsNullOrWhiteSpace(sourceFilePath))
        {
            throw new ArgumentNullException(nameof(sourceFilePath));
        }
        if (string.IsNullOrWhiteSpace(targetFilePath))
        {
            throw new ArgumentNullException(nameof(targetFilePath));
        }

        await LogAsync(LogSeverity.Trace, "Uploading file").ConfigureAwait(false);
        _logger.LogDebug("{DeviceId} -> Uploading {SourceFilePath} to {TargetFilePath}", _config.DeviceId, sourceFilePath, targetFilePath);
        using var client = new SftpClient(CreateConnectionInfo());
        _logger.LogDebug("{DeviceId} -> Connecting to SFTP", _config.DeviceId);
        client.Connect();
        // GetDirectoryName on "/tmp/scripts/pw.sh" returns "\tmp\scripts" on Windows, so
        // backslashes are turned back into the forward slashes the remote side expects.
        var directory = Path.GetDirectoryName(targetFilePath).Replace("\\", "/");
        _logger.LogDebug("{DeviceId} -> Creating directory {Directory}", _config.DeviceId, directory);
        client.CreateDirectoryRecursively(directory);

        _logger.LogDebug("{DeviceId} -> Uploading {SourceFilePath} with SFTP", _config.DeviceId, sourceFilePath);
        // FileMode.Open throws if the local script is missing, before anything is uploaded.
        await using var fileStream = new FileStream(sourceFilePath, FileMode.Open);
        client.UploadFile(fileStream, targetFilePath);

        _logger.LogDebug("{DeviceId} -> Disconnecting from SFTP", _config.DeviceId);
        client.Disconnect();
    }

    public async Task<bool> DeleteFileAsync(string fileToDelete)
    {
        if (string.IsNullOrWhiteSpace(fileToDelete))
        {
            throw new ArgumentNullException(nameof(fileToDelete));
        }

        await LogAsync(LogSeverity.Trace, "Deleting file").ConfigureAwait(false);
        _logger.LogDebug("{DeviceId} -> Deleting file {File}", _config.DeviceId, fileToDelete);
        // Quoting keeps paths with spaces or special characters as one argument. The result is
        // true only when rm exits with 0.
        return await ExecuteOneCommandAsync("rm " + QuoteForShell(fileToDelete)).ConfigureAwait(false);
    }

    private string ConvertRelativePathToAbsolutePath(string relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            throw new ArgumentNullException(nameof(relativePath));
        }
        // Assembly.GetEntryAssembly() refers to the process's entry assembly, so the script must
        // ship next to the application's main executable.
        var absolutePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), relativePath);
        _logger.LogDebug("{DeviceId} -> Converting relative path {RelativePath} to absolute path {AbsolutePath}", _config.DeviceId, relativePath, absolutePath);
        return absolutePath;
    }
}
