namespace SollaRix.Server.Domain.Systems.ScriptRunner;

public interface IHostScriptRunner : IScriptRunner
{
    /**
     * Einmalig mit Powershell -command "Set-ExecutionPolicy -ExecutionPolicy unrestricted"  Administratorrechte herstellen oder
     * reg ADD "HKLM\Software\Microsoft\PowerShell\1\ShellIds\Microsoft.PowerShell" /v ExecutionPolicy /t REG_SZ /d "Unrestricted" /f
     */
    Task<RunCommandResult> SetPowerShellExecutionPolicyAsync(string policy);
 
    /// <summary>
    /// Waits for the process to finish; log file and callback are optional.
    /// </summary>
    Task<RunCommandResult> RunFileOnWindowsSystemWithHangupAsync(string scriptPath, string[]? arguments = null, string? logFile = null, Action<string>? log = null);

    /// <summary>
    /// Does not wait for the process to end; output goes to the given log file.
    /// </summary>
    Task<RunCommandResult> RunFileOnWindowsSystemWithoutHangupAsync(string scriptPath, string[] arguments, LogFile logFile, Action<string> log);
}
