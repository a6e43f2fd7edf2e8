namespace SollaRix.Server.Domain.Systems.ScriptRunner;

/// <summary>
/// Outcome of a script or command run on the host; exit code 0 is success.
/// </summary>
public record RunCommandResult(int ExitCode, string Output, string Error)
{
    public bool Success => ExitCode == 0;
}

/// <summary>
/// A log file a script writes to.
/// </summary>
public record LogFile(string Path);
