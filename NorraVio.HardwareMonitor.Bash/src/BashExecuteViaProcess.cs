/*
 * Runs a shell command string through bash -c and collects its exit code, standard output and
 * standard error. It logs the outcome at trace level on success and at error level otherwise. The
 * delayed overload just waits and then reuses the immediate one.
 */
using System.Diagnostics;
using NorraVio.Hardware.Extensions;
using Microsoft.Extensions.Logging;

namespace NorraVio.HardwareMonitor.Bash;

public class BashExecuteViaProcess : IBashExecute
{
    private readonly ILogger<BashExecuteViaProcess> _logger;
    
    public BashExecuteViaProcess(ILogger<BashExecuteViaProcess> logger)
    {
        // Wraps the injected logger so every entry it writes carries a Scope of "process".
        _logger = new ScopedLogger<BashExecuteViaProcess>(logger, new Dictionary<string, object> { { "Scope", "process" } });
    }

    public async Task<BashExecuteResult> ExecuteAsync(string cmd)
    {
        // Double quotes are backslash-escaped because the command sits inside a double-quoted -c
        // argument, so echo "hi" becomes echo \"hi\".
        var escapedArgs = cmd.Replace("\"", "\\\"");
        using var process = new Process();
        process.StartInfo = new ProcessStartInfo()
        {
            FileName = "/bin/bash",
            Arguments = $"-c \"{escapedArgs}\"",
            RedirectStandardOutput = true,
            RedirectStandardInput = true,
            RedirectStandardError = true
        };
        process.Start();
        _logger.LogTrace("Process {Id} -> Executing BashCommand: {Command}", process.Id, cmd);
        // Both streams are read at the same time as the wait for exit, so the child cannot stall
        // on a full pipe buffer while nobody drains it.
        var outputTask = process.StandardOutput.ReadToEndAsync();
        var errorTask = process.StandardError.ReadToEndAsync();
        await process.WaitForExitAsync().ConfigureAwait(false);
        var result = await outputTask.ConfigureAwait(false);
        var resultError = await errorTask.ConfigureAwait(false);

        if (process.ExitCode == 0)
        {
            _logger.LogTrace("Process {Id} -> Returned with Exit-Code: {Code}, Command:{Command} Result: {Result} Error: {Error}", process.Id, process.ExitCode, cmd, result, resultError);
        }
        else
        {
            _logger.LogError("Process {Id} -> Returned with Exit-Code: {Code}, Command:{Command} Result: {Result} Error: {Error}", process.Id, process.ExitCode, cmd, result, resultError);
        }

        return new BashExecuteResult(process.ExitCode, result, resultError);
    }

    public async Task<BashExecuteResult> ExecuteAsync(string cmd, int delay)
    {
        // The delay is in milliseconds, as Task.Delay(int) takes it.
        await Task.Delay(delay).ConfigureAwait(false);
        return await ExecuteAsync(cmd).ConfigureAwait(false);
    }
}
