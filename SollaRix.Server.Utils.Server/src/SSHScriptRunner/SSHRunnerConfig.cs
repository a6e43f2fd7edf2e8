namespace SollaRix.Server.Utils.Server.SSHScriptRunner;

/// <summary>
/// Where and as whom the SSH runner logs in; Log, when set, receives the runner's progress lines.
/// </summary>
public record SSHRunnerConfig(string Hostname, string User, string Password, Action<string>? Log = null, int Port = 22);

/// <summary>
/// Exit status and trimmed output of a command run over SSH; only exit status 0 counts as success.
/// </summary>
public record SSHRunnerResult(int? ExitStatus, string Output, string Error)
{
    public bool Success => ExitStatus == 0;
}
