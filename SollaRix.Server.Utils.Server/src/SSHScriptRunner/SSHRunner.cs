/*
 * Runs commands and uploaded scripts on a remote host through sudo over SSH, and moves files over
 * SFTP. Every remote step opens its own SSH or SFTP connection, then disconnects and waits briefly
 * before the next one. Before each sudo call, a small script that prints the configured password
 * is written into a per-user, per-application temp directory. That script is exported as
 * SUDO_ASKPASS and removed after the command. Output is streamed to the optional config Log
 * callback when one is set, and the password is masked in logged command lines.
 */
namespace SollaRix.Server.Utils.Server.SSHScriptRunner;

using Extensions;
using Common.Extensions;
using Microsoft.Extensions.Logging;
using Renci.SshNet;
using Renci.SshNet.Common;
using System.Text;

public class SSHRunner : ISSHRunner
{
    private readonly SSHRunnerConfig _config;
    private readonly ILogger<SSHRunner> _logger;
    /// <summary>
    /// Base of the remote temp directory; the user and the application name (or "elserver") are
    /// appended to it.
    /// </summary>
    private const string TempPrefix = "/tmp/el-cell";
    /// <summary>
    /// Milliseconds to wait after every SSH or SFTP disconnect before returning.
    /// </summary>
    private const int ReconnectDelay = 100;
    
    public SSHRunner(SSHRunnerConfig config, ILogger<SSHRunner> logger)
    {
        _config = config;
        _logger = logger;
    }

    /// <summary>
    /// Builds the prefix for the start-of-run log lines, e.g. user "ops" on host "h1" gives "ssh
    /// ops@h1:".
    /// </summary>
    public string GenerateSshPrefix()
    {
        return $"ssh {_config.User}@{_config.Hostname}:";
    }

    /// <summary>
    /// The command text goes after sudo unquoted, so shell syntax in it is run as written. With
    /// noHup it runs in the background and its output goes to nohup.log in the temp directory, so
    /// the result covers only the launch. SSH authentication failures surface as
    /// AuthenticationException.
    /// </summary>
    public async Task<SSHRunnerResult> RunCommandOnHostAsync(string command, bool noHup = false, string? application = null)
    {
        try
        {
            LogInformation($"{GenerateSshPrefix()} Executing command {command}");
            var targetDirectory = await CreateTargetTempDirectoryAsync(application).ConfigureAwait(false);
            var pwPath = await CreatePasswordScriptAsync(application).ConfigureAwait(false);
            // With set -o pipefail, a failing step in a pipe fails the whole line. sudo -A takes
            // the password from the SUDO_ASKPASS script instead of prompting.
            var commandToExecute = $"export SUDO_ASKPASS={QuoteForShell(pwPath)} ; set -o pipefail ; sudo -A {command}";
            if (noHup)
            {
                commandToExecute = $"export SUDO_ASKPASS={QuoteForShell(pwPath)} ; set -o pipefail ; sudo -A nohup {command} > {QuoteForShell(targetDirectory + "/nohup.log")} 2>&1 &";
            }

            var result = await ExecuteCommandAsync(commandToExecute).ConfigureAwait(false);
            // The password script is removed whether the command succeeded or not; only the log
            // message depends on the result.
            await DeletePasswordScriptAsync(pwPath).ConfigureAwait(false);
            if (!result.Success)
            {
                LogError($"Executing of {command} on {_config.Hostname} failed");
            }

            return result;
        }
        catch (SshAuthenticationException e)
        {
            throw new System.Security.Authentication.AuthenticationException(
                "Authentication failed, please check password.",
                e);
        }
    }

    /// <summary>
    /// Uploads the local script under a random name in the temp directory, makes it executable and
    /// runs it through sudo. When an application name is given, output is also appended to
    /// /var/log/&lt;application&gt;/log-&lt;yyyyMMdd of local time&gt;.log.
    /// </summary>
    public async Task<SSHRunnerResult> RunScriptOnHostAsync(string scriptPath, string? applicationName, string? logFileName, bool nohup, params string[] arguments)
    {
        try
        {
            LogInformation($"{GenerateSshPrefix()} Executing script {scriptPath}");
            var pwPath = await CreatePasswordScriptAsync(applicationName).ConfigureAwait(false);
            var targetDirectory = await CreateTargetTempDirectoryAsync(applicationName).ConfigureAwait(false);
            var targetFilePath = targetDirectory + "/" + Path.GetRandomFileName();
            await UploadFileAsync(scriptPath, targetFilePath).ConfigureAwait(false);
            await ExecuteCommandAsync("chmod +x " + QuoteForShell(targetFilePath)).ConfigureAwait(false);
            // Each argument is quoted on its own, so a value with spaces or quotes stays one
            // argument: a b'c becomes 'a b'\''c'.
            var argumentsToAdd = arguments.Select(QuoteForShell).JoinBy(" ");
            string loggingExtension = string.Empty, createLogDirectory = string.Empty;
            if (!string.IsNullOrWhiteSpace(applicationName))
            {
                var logFile = $"/var/log/{applicationName}/log-{DateTime.Now:yyyyMMdd}.log";
                // |& sends both stdout and stderr into tee. tee runs under sudo so it can write
                // into the directory that createLogDirectory makes with sudo.
                loggingExtension = "|& sudo -A tee -a " + QuoteForShell(logFile);
                createLogDirectory = "sudo -A mkdir -p " + QuoteForShell("/var/log/" + applicationName) + " ;";
                LogDebug($"Logs will be written to {logFile}");
            }

            SSHRunnerResult result;
            if (nohup)
            {
                LogDebug($"No hangup logs will be written to {targetDirectory}/nohup.log");
                // The trailing & returns at once, so the result reports only the launch. The
                // closing redirect applies to the last command of the pipe, so tee's output also
                // lands in nohup.log.
                result = await ExecuteCommandAsync($"export SUDO_ASKPASS={QuoteForShell(pwPath)} ; set -o pipefail ; {createLogDirectory} sudo -A nohup {QuoteForShell(targetFilePath)} {argumentsToAdd} {loggingExtension} > {QuoteForShell(targetDirectory + "/nohup.log")} 2>&1 &")
                    .ConfigureAwait(false);
            }
            else
            {
                result = await ExecuteCommandAsync($"export SUDO_ASKPASS={QuoteForShell(pwPath)} ; set -o pipefail ; {createLogDirectory} sudo -A {QuoteForShell(targetFilePath)} {argumentsToAdd} {loggingExtension}")
                    .ConfigureAwait(false);
            }
            
            await DeletePasswordScriptAsync(pwPath).ConfigureAwait(false);
            // Both the password script and the uploaded script are removed after the run.
            await DeleteFileAsync(targetFilePath).ConfigureAwait(false);
            if (!result.Success)
            {
                LogError($"Executing of {scriptPath} on {_config.Hostname} failed");
            }

            return result;
        }
        catch (SshAuthenticationException e)
        {
            throw new System.Security.Authentication.AuthenticationException(
                "Authentication failed, please check password.",
                e);
        }
    }

    private void LogInformation(string message)
    {
        _logger.LogInformation(message);
        _config.Log?.Invoke(message);
    }
    
    /// <summary>
    /// Script output lines reach the callback without the "D: " prefix that LogDebug adds.
    /// </summary>
    private void LogDebugForInformationForScript(string message)
    {
        _logger.LogDebug(message);
        _config.Log?.Invoke(message);
    }
    
    private void LogError(string message)
    {
        _logger.LogError(message);
        _config.Log?.Invoke("E: " + message);
    }

    private void LogDebug(string message)
    {
        _logger.LogDebug(message);
        _config.Log?.Invoke("D: " + message);
    }

    /// <summary>
    /// Trace messages go only to the logger, never to the Log callback.
    /// </summary>
    private void LogTrace(string message)
    {
        _logger.LogTrace(message);
    }

    /// <summary>
    /// Returns &lt;prefix&gt;-&lt;user&gt;-&lt;app&gt;, e.g. user ops with no application gives
    /// "/tmp/el-cell-ops-elserver". The mkdir also creates a same-named subdirectory inside it, and
    /// -p lets repeat calls succeed. A failed mkdir throws with the remote output and error.
    /// </summary>
    private async Task<string> CreateTargetTempDirectoryAsync(string? applicationName)
    {
        var targetDirectory = $"{TempPrefix}-{_config.User}-{applicationName ?? "elserver"}";
        var result = await ExecuteCommandAsync("mkdir -p " + QuoteForShell(targetDirectory + "/" + (applicationName ?? "elserver"))).ConfigureAwait(false);
        if (!result.Success)
        {
            throw new Exception("Failed creating directory. " + result.Output + " " + result.Error);
        }

        return targetDirectory;
    }

    /// <summary>
    /// A new SSH connection per command means no shell state carries between calls. That is why
    /// SUDO_ASKPASS is exported in the same command line as sudo.
    /// </summary>
    private async Task<SSHRunnerResult> ExecuteCommandAsync(string command)
    {
        LogTrace($"Executing command \"{ReplacePassword(command)}\"");
        using var client = new SshClient(CreateConnectionInfo());
        LogTrace("Connecting to SSH");
        client.Connect();
        var result = await ExecuteCommandAndLogAsync(client, command).ConfigureAwait(false);
        LogTrace("Disconnecting from SSH");
        client.Disconnect();
        await Task.Delay(ReconnectDelay).ConfigureAwait(false);
        return result;
    }

    private async Task<SSHRunnerResult> ExecuteCommandAndLogAsync(SshClient client, string command)
    {
        if (string.IsNullOrWhiteSpace(command))
        {
            throw new ArgumentNullException(nameof(command));
        }
        LogDebug($"Executing command \"{ReplacePassword(command)}\"");
        using var cmd = client.CreateCommand(command);
        // BeginExecute starts the command without blocking, so the output stream can be read while
        // it runs.
        var executionResult = cmd.BeginExecute();
        using var reader = new StreamReader(cmd.OutputStream);

        var streamedOutput = new StringBuilder();
        // Without a Log callback nothing reads the stream here; the output then comes only from
        // cmd.Result after EndExecute.
        if (_config.Log != null)
        {
            await ReadStreamAndLogAsync(reader, executionResult, streamedOutput).ConfigureAwait(false);
            cmd.EndExecute(executionResult);
        }
        else
        {
            cmd.EndExecute(executionResult);
        }
        
        var resultText = streamedOutput + cmd.Result;
        LogDebug($"Command execution completed with exit code {cmd.ExitStatus}");
        if (!string.IsNullOrWhiteSpace(resultText))
        {
            LogDebug("Command result: " + resultText.Trim());
        }

        if (cmd.ExitStatus != 0)
        {
            LogError($"Execution of \"{ReplacePassword(command)}\" on {_config.Hostname} failed with message: {cmd.Error?.Trim()}");
        }

        // A non-zero exit status is logged but never thrown; the exit status, trimmed output and
        // trimmed error are returned to the caller.
        return new SSHRunnerResult(cmd.ExitStatus, resultText.Trim(), cmd.Error?.Trim() ?? string.Empty);
    }

    /// <summary>
    /// Reads every line currently available, then waits one second and checks again, looping until
    /// the command reports completion.
    /// </summary>
    private async Task ReadStreamAndLogAsync(StreamReader reader, IAsyncResult executionResult, StringBuilder output)
    {
        do
        {
            var line = await reader.ReadLineAsync().ConfigureAwait(false);
            while (line != null)
            {
                output.AppendLine(line);
                foreach (var part in line.Split('\n'))
                {
                    LogDebugForInformationForScript(part);
                }

                line = await reader.ReadLineAsync().ConfigureAwait(false);
            }

            await Task.Delay(1000).ConfigureAwait(false);
        } while (!executionResult.IsCompleted);
    }

    private async Task<string> CreatePasswordScriptAsync(string? application)
    {
        LogDebug("Uploading password script");
        var dir = await CreateTargetTempDirectoryAsync(application).ConfigureAwait(false);
        // A random number in the name keeps separate runs from writing the same password file.
        var targetPath = $"{dir}/pw-{Random.Shared.Next()}.sh";
        // Writes a two-line shell script: a shebang, then a printf of the password. The password
        // is quoted once for the script's own printf and again for the outer printf. The && skips
        // chmod 700, which limits the file to its owner, if writing fails.
        await ExecuteCommandAsync(
                $"printf '%s\\n' {QuoteForShell("#!/bin/sh")} {QuoteForShell("printf '%s\\n' " + QuoteForShell(_config.Password))} > {QuoteForShell(targetPath)} && chmod 700 {QuoteForShell(targetPath)}")
            .ConfigureAwait(false);

        return targetPath;
    }

    /// <summary>
    /// Relative source paths are resolved against the entry assembly's folder. The target's
    /// directory is created over SFTP first. Backslashes are turned into slashes because
    /// Path.GetDirectoryName on Windows returns them, e.g. "/tmp/x/a.sh" gives "\tmp\x".
    /// </summary>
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

        var absoluteSourceFilePath = ConvertRelativePathToAbsolutePath(sourceFilePath);
        using var client = new SftpClient(CreateConnectionInfo());
        LogTrace("Connecting to SFTP");
        client.Connect();
        var directory = Path.GetDirectoryName(targetFilePath)!.Replace("\\", "/");
        LogDebug("Creating directory " + directory);
        client.CreateDirectoryRecursively(directory);
        LogDebug("Uploading " + absoluteSourceFilePath + " to " + targetFilePath);
        await using var fileStream = new FileStream(absoluteSourceFilePath, FileMode.Open);
        client.UploadFile(fileStream, targetFilePath);
        await DisconnectSftpAsync(client).ConfigureAwait(false);
    }

    /// <summary>
    /// A file the SSH user cannot read is first copied with sudo to a random /tmp name and made
    /// world-readable, and that copy is removed in the finally block. A missing remote file gives
    /// NotFound instead of an exception.
    /// </summary>
    public async Task<SSHFileResponse> DownloadFileAsync(string remoteFile, bool fileHasReadPermissions)
    {
        if (string.IsNullOrWhiteSpace(remoteFile))
        {
            throw new ArgumentNullException(nameof(remoteFile));
        }
        
        var downloadFilename = Path.GetFileName(remoteFile);
        string? remoteFileCopy = null;
        if (!fileHasReadPermissions)
        {
            remoteFileCopy = "/tmp/" + Path.GetRandomFileName();
            LogDebug("Copying " + remoteFile + " to " + remoteFileCopy);
            await RunCommandOnHostAsync($"cp {QuoteForShell(remoteFile)} {QuoteForShell(remoteFileCopy)}; sudo -A chmod o+r {QuoteForShell(remoteFileCopy)}")
                .ConfigureAwait(false);
            remoteFile = remoteFileCopy;
        }

        using var client = new SftpClient(CreateConnectionInfo());
        LogDebug("Connecting to SFTP");
        client.Connect();
        var localFile = "/tmp/" + Path.GetRandomFileName();
        LogDebug("Downloading " + remoteFile + " to " + localFile);
        var fileStream = new FileStream(localFile!, FileMode.Create, FileAccess.Write);
        try
        {
            client.DownloadFile(remoteFile, fileStream);
        }
        catch (SftpPathNotFoundException)
        {
            return new SSHFileResponse
            {
                NotFound = true
            };
        }
        finally
        {
            await DisconnectSftpAsync(client).ConfigureAwait(false);
            await fileStream.DisposeAsync().ConfigureAwait(false);
            if (remoteFileCopy != null)
            {
                await RunCommandOnHostAsync($"rm -f {QuoteForShell(remoteFileCopy)}").ConfigureAwait(false);
            }
        }

        // DeleteOnClose removes the local temp file when the caller disposes the returned stream,
        // so the caller owns the stream and its cleanup.
        var downloadStream = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);
        return new SSHFileResponse
        {
            Stream = downloadStream,
            Filename= downloadFilename
        };
    }

    /// <summary>
    /// Masks the configured password in text before it is written to a log.
    /// </summary>
    private string ReplacePassword(string text)
    {
        if (text == null)
        {
            throw new ArgumentNullException(nameof(text));
        }
        
        // Without a password (none configured, none given) there is nothing to hide. The password
        // script holds the password shell-quoted twice, which changes each quote in it, so that
        // form is hidden as well.
        return string.IsNullOrEmpty(_config.Password)
            ? text
            : text.Replace(_config.Password.Replace("'", "'\\''").Replace("'", "'\\''"), "***").Replace(_config.Password, "***");
    }

    private Task<SSHRunnerResult> DeletePasswordScriptAsync(string pwPath)
    {
        LogTrace("Deleting password script");
        return DeleteFileAsync(pwPath);
    }

    private async Task<SSHRunnerResult> DeleteFileAsync(string fileToDelete)
    {
        if (string.IsNullOrWhiteSpace(fileToDelete))
        {
            throw new ArgumentNullException(nameof(fileToDelete));
        }

        LogTrace("Deleting file " + fileToDelete);
        return await ExecuteCommandAsync("rm " + QuoteForShell(fileToDelete)).ConfigureAwait(false);
    }

    /// <summary>
    /// Wraps the value in single quotes and rewrites each quote as '\'' so the shell reads it
    /// literally, e.g. it's becomes 'it'\''s'.
    /// </summary>
    private static string QuoteForShell(string value)
    {
        return "'" + value.Replace("'", "'\\''") + "'";
    }

    /// <summary>
    /// Password authentication with a 10-second connect timeout and one retry, rebuilt for every
    /// connection.
    /// </summary>
    private ConnectionInfo CreateConnectionInfo()
    {
        return new ConnectionInfo(
            _config.Hostname,
            _config.Port,
            _config.User,
            new PasswordAuthenticationMethod(_config.User, _config.Password))
        {
            Timeout = TimeSpan.FromSeconds(10),
            RetryAttempts = 1
        };
    }

    /// <summary>
    /// Rooted paths come back unchanged. Others are combined with the entry assembly's folder, e.g.
    /// "scripts/a.sh" becomes "&lt;app folder&gt;/scripts/a.sh".
    /// </summary>
    private string ConvertRelativePathToAbsolutePath(string relativePath)
    {
        if (string.IsNullOrWhiteSpace(relativePath))
        {
            throw new ArgumentNullException(nameof(relativePath));
        }

        if (Path.IsPathRooted(relativePath))
        {
            LogTrace($"Using absolute path {relativePath}");
            return relativePath;
        }

        var absolutePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()!.Location)!, relativePath);
        LogTrace($"Converting relative path {relativePath} to absolute path {absolutePath}");
        return absolutePath;
    }

    /// <summary>
    /// Waits ReconnectDelay after disconnecting, the same pause ExecuteCommandAsync makes after SSH
    /// commands.
    /// </summary>
    private async Task DisconnectSftpAsync(SftpClient sftpClient)
    {
        LogTrace("Disconnecting from SFTP");
        sftpClient.Disconnect();
        await Task.Delay(ReconnectDelay).ConfigureAwait(false);
    }
}
