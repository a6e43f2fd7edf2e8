/*
 * Runs a shell command through /bin/sh -c and streams each line the process writes to standard
 * output or standard error into a bounded channel that callers drain. ExecuteToChannelAsync
 * creates a fresh channel and then starts the process on a long-running task. Two event handlers
 * push lines into the channel while the process runs, and the channel is completed once it exits.
 * Callers loop WaitToReadAsync and ReadAsync until false, then call DisposeAsync. The channel,
 * process and last command are instance fields, so each new run replaces the previous one's.
 */
using System.Diagnostics;
using System.Threading.Channels;
using NorraVio.Hardware.Extensions;
using Microsoft.Extensions.Logging;

namespace NorraVio.Infrastructure.Tools;

public class BashToChannelExecute : IBashToChannelExecute
{
    private readonly ILogger<BashToChannelExecute> _logger;
    /// <summary>
    /// Holds the full shell command line of the latest run, used to tag log messages.
    /// </summary>
    private string _lastCommand =  string.Empty;
    private Process? _process;
    private Channel<string>? _standardOutputChannel;

    public BashToChannelExecute(ILogger<BashToChannelExecute> logger)
    {
        _logger = new ScopedLogger<BashToChannelExecute>(logger, new Dictionary<string, object?>
        {
            {"Scope", "bash"}
        });
    }

    public async Task ExecuteToChannelAsync(string cmd)
    {
        try
        {
            // Capacity 1000 with the default full mode means a writer waits while 1000 lines sit
            // unread, so the output handlers stall until the consumer reads.
            _standardOutputChannel = Channel.CreateBounded<string>(1000);
            // Only double quotes are escaped because the command is wrapped in double quotes for
            // sh -c, so echo "hi" becomes -c "echo \"hi\"".
            var escapedArgs = cmd.Replace("\"", "\\\"");

            // The await finishes once StartProcessAsync reaches its first pending await, normally
            // the exit wait. At that point the process is started and line reading has begun,
            // while the wait for exit continues in the background.
            await Task.Factory.StartNew( async () =>
            {
                await StartProcessAsync(escapedArgs).ConfigureAwait(false);
            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unhandled Exception");
        }
    }

    public async ValueTask<bool> WaitToReadAsync()
    {
        // Returns false once the channel is completed and drained, which ends the caller's read
        // loop. Before any ExecuteToChannelAsync call it logs a warning and returns false.
        if (_standardOutputChannel != null) return await _standardOutputChannel.Reader.WaitToReadAsync().ConfigureAwait(false);
        _logger.LogWarning("{Command} -> Channel is null", _lastCommand);
        return false;
    }

    public async ValueTask<string> ReadAsync()
    {
        // Without a channel this returns an empty string instead of waiting for data.
        if(_standardOutputChannel != null) return await _standardOutputChannel.Reader.ReadAsync().ConfigureAwait(false);
        _logger.LogWarning("{Command} -> Channel is null", _lastCommand);
        return string.Empty;
    }

    public ValueTask DisposeAsync()
    {
        // Only the process is released; the channel is left as it is.
        _process?.Dispose();
        return ValueTask.CompletedTask;
    }
    

    private async Task StartProcessAsync(string escapedArgs)
    {
        try
        {
            _lastCommand = $"/bin/sh -c \"{escapedArgs}\"";
            _logger.LogInformation("{Command} -> Process starting", _lastCommand);
            _process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "/bin/sh",
                    Arguments = $"-c \"{escapedArgs}\"",
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                },
            };

            // Handlers must be attached before BeginOutputReadLine and BeginErrorReadLine start
            // raising them.
            _process.OutputDataReceived += OnOutputDataReceived();
            _process.ErrorDataReceived += OnErrorDataReceived();
            _process.Exited += (_, _) => _logger.LogWarning("{Command} -> Process Exited", _lastCommand);
            _process.Disposed += (_, _) => _logger.LogInformation("{Command} -> Process disposed", _lastCommand);
            
            if (_process.Start() == false )
            {
                _logger.LogError("{Command} -> Could not start Process", _lastCommand);
                if (_standardOutputChannel != null)
                    await _standardOutputChannel.Writer.WriteAsync("Error: Could not start Process.")
                        .ConfigureAwait(false);
                return;
            }
            
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            await _process.WaitForExitAsync().ConfigureAwait(false);

            // Completing the writer after exit lets WaitToReadAsync return false once the
            // remaining lines are read.
            _standardOutputChannel?.Writer.Complete();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{Command} -> Unhandled Exception",_lastCommand);
            // TryComplete is used because the writer may already be completed, where Complete
            // would throw.
            _standardOutputChannel?.Writer.TryComplete();
        }
    }

    private DataReceivedEventHandler OnOutputDataReceived()
    {
        return (_, args) =>
        {
            try
            {
                _logger.LogTrace("{Command} -> Data received. {Data}", _lastCommand, args.Data);
                // A null Data marks the end of the stream and is not forwarded.
                if (args.Data == null) return;
                // The event handler cannot be awaited, so the bounded write is blocked on
                // synchronously.
                if(_standardOutputChannel != null)
                    _standardOutputChannel.Writer.WriteAsync(args.Data).AsTask().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{Command} -> Unhandled Exception",_lastCommand);    
            }
        };
    }
    
    private DataReceivedEventHandler OnErrorDataReceived()
    {
        return (_, args) =>
        {
            try
            {
                // Error lines go into the same channel as output lines, so readers cannot tell
                // them apart; they are also logged at error level.
                if (args.Data == null) return;
                _logger.LogError("{Command} -> Error received. {Data}", _lastCommand, args.Data);
                if(_standardOutputChannel != null)
                    _standardOutputChannel.Writer.WriteAsync(args.Data).AsTask().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{Command} -> Unhandled Exception", _lastCommand);    
            }
        };
    }
}
