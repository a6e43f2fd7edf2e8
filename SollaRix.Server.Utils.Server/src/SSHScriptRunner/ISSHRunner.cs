/*
 * Runs commands or scripts on a remote host over SSH and transfers files both ways; scripts
 * default to nohup, while single commands do not.
 */
using Flurl;
using Renci.SshNet;

namespace SollaRix.Server.Utils.Server.SSHScriptRunner;

public interface ISSHRunner
{
    Task<SSHRunnerResult> RunCommandOnHostAsync(string command, bool noHup = false, string application = null);
    Task<SSHRunnerResult> RunScriptOnHostAsync(string scriptPath, string applicationName = null, string logFileName = null, bool nohup = true, params string[] arguments);
    Task UploadFileAsync(string sourceFilePath, string targetFilePath);
    Task<SSHFileResponse> DownloadFileAsync(string remotePath, bool fileHasReadPermissions);
}
