namespace NorraVio.HardwareMonitor.Bash;

/// <summary>
/// Exit code and the captured standard output and standard error of one bash command.
/// </summary>
public record BashExecuteResult(int ExitCode, string Output, string Error);
