/*
 * Starts processes on the host and turns each one's exit code, standard output and standard error
 * into a RunCommandResult. All methods except the detached one go through RunAsync, which waits
 * for the process to exit and collects both streams. RunAsync reports a failed start as exit code
 * 1 with the exception message instead of throwing. The detached method starts PowerShell through
 * the shell without redirection and returns as soon as the process exists, so its result only
 * tells whether it started.
 */
using System.Diagnostics;

namespace SollaRix.Server.Domain.Systems.ScriptRunner;

/// <summary>
/// Runs commands and PowerShell scripts on the machine the server runs on: through cmd on Windows
/// and /bin/sh elsewhere.
/// </summary>
public class HostScriptRunner : IHostScriptRunner
{
    public Task<RunCommandResult> RunCommandOnTargetSystemAsync(string file, string[]? arguments = null, string? winLogFile = null)
    {
        // Only the arguments are quoted, and only when they contain a space; the file is not. For
        // file run and arguments ["a b", "c"] the command line is: run "a b" c.
        var command = string.Join(' ', [file, ..(arguments ?? []).Select(Quote)]);
        // On Windows a given log file receives standard output through a cmd redirection, so the
        // returned Output is then empty; on other systems winLogFile is not used.
        return OperatingSystem.IsWindows()
            ? RunAsync("cmd.exe", ["/c", winLogFile is null ? command : $"{command} > {Quote(winLogFile)}"], null)
            : RunAsync("/bin/sh", ["-c", command], null);
    }

    /// <summary>
    /// The CurrentUser scope changes the policy for the server's user account, not just for this
    /// one process.
    /// </summary>
    public Task<RunCommandResult> SetPowerShellExecutionPolicyAsync(string policy) =>
        RunAsync("powershell.exe", ["-NoProfile", "-Command", $"Set-ExecutionPolicy -ExecutionPolicy {policy} -Scope CurrentUser -Force"], null);

    /// <summary>
    /// Waits for the script to finish; the Bypass policy applies to this run only, and log receives
    /// each output line as it arrives.
    /// </summary>
    public async Task<RunCommandResult> RunFileOnWindowsSystemWithHangupAsync(string scriptPath, string[]? arguments = null, string? logFile = null, Action<string>? log = null)
    {
        var result = await RunAsync("powershell.exe", ["-NoProfile", "-ExecutionPolicy", "Bypass", "-File", scriptPath, ..arguments ?? []], log).ConfigureAwait(false);
        if (logFile is not null)
        {
            // The log file gets the whole output followed by the error text, appended once the
            // process has ended rather than while it runs.
            await File.AppendAllTextAsync(logFile, result.Output + result.Error).ConfigureAwait(false);
        }

        return result;
    }

    /// <summary>
    /// Starts the script in its own process that outlives the server and returns once it started;
    /// the script's output goes to the log file.
    /// </summary>
    public Task<RunCommandResult> RunFileOnWindowsSystemWithoutHangupAsync(string scriptPath, string[] arguments, LogFile logFile, Action<string> log)
    {
        var command = $"& {Quote(scriptPath)} {string.Join(' ', arguments.Select(Quote))} *> {Quote(logFile.Path)}";
        // With UseShellExecute no stream can be redirected, so the command itself sends all of the
        // script's streams to the log file with *>.
        var startInfo = new ProcessStartInfo("powershell.exe") { UseShellExecute = true, WindowStyle = ProcessWindowStyle.Hidden };
        foreach (var argument in new[] { "-NoProfile", "-ExecutionPolicy", "Bypass", "-Command", command })
        {
            startInfo.ArgumentList.Add(argument);
        }

        using var process = Process.Start(startInfo);
        log($"Started {scriptPath} as process {process?.Id}");
        // Disposing the Process object only releases its handle; the started process keeps
        // running. When Start returns null, the result is exit code 1.
        return Task.FromResult(process is null
            ? new RunCommandResult(1, string.Empty, "Could not start " + scriptPath)
            : new RunCommandResult(0, string.Empty, string.Empty));
    }

    private static async Task<RunCommandResult> RunAsync(string fileName, string[] arguments, Action<string>? log)
    {
        var startInfo = new ProcessStartInfo(fileName) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        foreach (var argument in arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        try
        {
            using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("Could not start " + fileName);
            // Standard error is read concurrently while standard output is read line by line, so
            // neither pipe can fill up and block the process.
            var error = process.StandardError.ReadToEndAsync();
            var output = new List<string>();
            while (await process.StandardOutput.ReadLineAsync().ConfigureAwait(false) is { } line)
            {
                output.Add(line);
                log?.Invoke(line);
            }

            await process.WaitForExitAsync().ConfigureAwait(false);
            return new RunCommandResult(process.ExitCode, string.Join('\n', output), await error.ConfigureAwait(false));
        }
        catch (Exception e) when (e is InvalidOperationException or System.ComponentModel.Win32Exception)
        {
            // A missing or unrunnable file (Win32Exception) and a null start
            // (InvalidOperationException) both become exit code 1 with the message as Error.
            return new RunCommandResult(1, string.Empty, e.Message);
        }
    }

    private static string Quote(string argument) => argument.Contains(' ') ? $"\"{argument}\"" : argument;
}
