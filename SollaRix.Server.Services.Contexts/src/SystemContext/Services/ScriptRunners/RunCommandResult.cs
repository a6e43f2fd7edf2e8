namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

/// <summary>
/// Outcome of a command run by a script runner: its exit code and what it wrote to standard output
/// and standard error. Exit code 0 counts as success.
/// </summary>
public class RunCommandResult
{
    public RunCommandResult(int exitCode, string output, string error)
    {
        ExitCode = exitCode;
        Output = output;
        Error = error;
    }

    public int ExitCode { get; }

    public string Output { get; }

    public string Error { get; }

    public bool Success => ExitCode == 0;

    public override string ToString() => $"ExitCode: {ExitCode}, Output: {Output}, Error: {Error}";
}
