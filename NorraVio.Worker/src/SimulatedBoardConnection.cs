/*
 * Simulates a temperature-controller board connection by writing the messages a real board would
 * send into one bounded channel that a single consumer reads through Messages. StartAsync and both
 * resets replay the same init sequence, and a resetting TechnicalResetAsync also announces its
 * reason. A "ReceiveScript" command starts a background loop that ignores the script and emits
 * generated rows at the configured rate. _isScriptRunning and _isScriptPaused are shared between
 * the command handlers and that loop, which polls them once per iteration to pause, resume or
 * stop.
 */
using System.Globalization;
using System.Threading.Channels;
using NorraVio.Board;
using NorraVio.Board.Enums;
using NorraVio.Board.Messages;
using NorraVio.Core.Extensions;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker.Settings;
using Microsoft.Extensions.Logging;
using HeaderFieldType = NorraVio.Board.Messages.HeaderFieldType;

namespace NorraVio.Worker;

public class SimulatedBoardConnection : IBoardConnection
{
    private readonly ISimulatedBoardSettings _settings;
    private readonly ILogger<SimulatedBoardConnection> _logger;
    /// <summary>
    /// Set by the background loop when it starts; cleared by a cancel, which makes the loop stop
    /// producing rows.
    /// </summary>
    private bool _isScriptRunning;
    private bool _isScriptPaused;

    private readonly Channel<IBoardMessage> _messages;

    public SimulatedBoardConnection(ISimulatedBoardSettings settings, ILogger<SimulatedBoardConnection> logger)
    {
        _settings = settings;
        _logger = logger;
        // The channel holds up to 5000 messages; when it is full, writers wait for the reader
        // instead of dropping messages, so a slow consumer throttles the generator loop.
        _messages = Channel.CreateBounded<IBoardMessage>(new BoundedChannelOptions(5000)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false
        });
    }

    public required ChannelTag ChannelTag { get; set; }
    public required UsbConnectionState State { get; set; }
    public required BoardConnectionInput Input { get; set; }
    public ChannelReader<IBoardMessage> Messages => _messages.Reader;

    public async Task StartAsync()
    {
        await InitBoardAsync().ConfigureAwait(false);
    }

    public Task StopAsync()
    {
        return Task.CompletedTask;
    }

    public async Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence)
    {
        // Only the script upload and the Pause()/Resume() a server sends into a running script
        // are acted on; every other command in the sequence is ignored.
        if (commandSequence.Items.Any(i => i.Command.Contains("ReceiveScript")))
        {
            // A second upload while a script is running does not start another generator.
            await TryStartScriptAsync().ConfigureAwait(false);
        }
        else if (_isScriptRunning && commandSequence.Items.Any(i => i.Command.Contains("Pause()") || i.Command.Contains("Resume()")))
        {
            // As a board does: a paused script records no rows until it is resumed.
            _isScriptPaused = commandSequence.Items.Any(i => i.Command.Contains("Pause()"));
            await _messages.Writer.WriteAsync(new ScriptExecutionStateMessage
            {
                ChannelTag = ChannelTag,
                ExecutionState = _isScriptPaused ? "Paused" : "Resumed"
            }).ConfigureAwait(false);
        }
    }

    public void ExecuteCommandSequence(SerialCommandSequence commandSequence)
    {
        // Starts the async handler and returns without waiting for it to complete.
        ExecuteCommandSequenceAsync(commandSequence);
    }

    public async Task TechnicalResetAsync(string reason)
    {
        // The script is stopped before the reset message is sent, so the reader sees no rows after
        // it.
        await TryCancelScriptAsync().ConfigureAwait(false);
        // The reason travels with the message; WorkerBoard.ProcessBoardMessageAsync matches
        // "StopAndNext", "AbortAndNext" and "HeartbeatFailed" to decide what happens to the
        // current work.
        await _messages.Writer.WriteAsync(new ResettedCustomBoardMessage { ChannelTag = ChannelTag, Reason = reason }).ConfigureAwait(false);
        await InitBoardAsync().ConfigureAwait(false);
    }

    public async Task BoardResetAsync(string reason)
    {
        await TryCancelScriptAsync().ConfigureAwait(false);
        // Unlike TechnicalResetAsync, no reset message is sent; the reader only sees the init
        // sequence again.
        await InitBoardAsync().ConfigureAwait(false);
    }

    private async Task InitBoardAsync()
    {
        // After a short delay, emits the fixed init sequence in order: init completed, hardware
        // info, a Detected state change, then cell info.
        await Task.Delay(100).ConfigureAwait(false);
        await _messages.Writer.WriteAsync(new InitCompletedMessage { ChannelTag = ChannelTag }).ConfigureAwait(false);
        await _messages.Writer.WriteAsync(new HardwareInfoMessage
        {
            ChannelTag = ChannelTag,
            Time = "0",
            BoardId = "0",
            BoardType = "3",
            FirmwareDate = "",
            FirmwareVersion = "999",
            BoardRevMajor = "0",
            BoardSN = "0",

        }).ConfigureAwait(false);

        await _messages.Writer.WriteAsync(new BoardStateChanged
        {
            ChannelTag = ChannelTag,
            State = BoardConnectionStates.Detected,
            BoardType = BoardTypeEnum.TempController,
            StateDescription = "Simulated.."
        }).ConfigureAwait(false);

        await _messages.Writer.WriteAsync(new CellInfoMessage
        {
            ChannelTag = ChannelTag,
            CellInserted = 1,
            EepromContent = "{'V':1,'T':5,'Va':0," + $"'Id':'S{ChannelTag.SerialNumberShort.PadLeft(4, '0')}'" + "}",
            EepromDetected = 1,
            EepromReadSuccess = 1,

        }).ConfigureAwait(false);

    }

    public ValueTask DisposeAsync()
    {
        return ValueTask.CompletedTask;
    }

    private Task TryStartScriptAsync()
    {
        if (_isScriptRunning)
        {
            return Task.CompletedTask;
        }

        // Runs detached, so the upload returns immediately while rows keep flowing.
        RunInBackgroundAsync().DoNotWait(_logger, "Run simulated board connection in background");
        return Task.CompletedTask;
    }

    private async Task RunInBackgroundAsync()
    {
        // The flags are set before any message is written, so a Pause or Resume that arrives next
        // is already accepted.
        _isScriptRunning = true;
        _isScriptPaused = false;
        await _messages.Writer.WriteAsync(new ScriptExecutionStateMessage
        {
            ChannelTag = ChannelTag,
            ExecutionState = "Init"
        }).ConfigureAwait(false);

        await _messages.Writer.WriteAsync(new ScriptExecutionStateMessage
        {
            ChannelTag = ChannelTag,
            ExecutionState = "Running"
        }).ConfigureAwait(false);

        await _messages.Writer.WriteAsync(new TextMessageMessage
        {
            ChannelTag = ChannelTag,
            Severity = "INFO",
            Time = "0",
            Message = "Ignoring script and generating data"
        }).ConfigureAwait(false);

        // Declares 33 columns, F0 to F31 followed by t in seconds, matching the 33 values of every
        // data row below.
        await _messages.Writer.WriteAsync(new OutputHeaderMessage
        {
            ChannelTag = ChannelTag,
            File = "Generated.txt",
            FieldListType = Enumerable.Range(0, 32).Select(i => new HeaderFieldType
            {
                Name = "F" + i,
                Unit = "Kekse",
                FieldType = "double"
            }).Append(new HeaderFieldType
            {
                Name = "t",
                Unit = "s",
                FieldType = "double"
            }).ToList()
        }).ConfigureAwait(false);

        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        // One offset in [-1000, 999] per run, added only to column F1 together with per-iteration
        // noise in [-10, 9].
        var offset = Random.Shared.Next(-1000, 1000);
        var lastTime = stopwatch.ElapsedMilliseconds;
        var toSend = 0d;
        // Each iteration checks the flags. Once _isScriptRunning is cleared, the remaining
        // iterations produce nothing, and the final "Finished" is skipped.
        for (var i = 0; i < 1000000; i++)
        {
            var noise = Random.Shared.Next(-10, 10);
            if (_isScriptRunning)
            {
                // Accrues fractional rows from the elapsed time; at 10 points per second a 100 ms
                // step adds 100 / (1000 / 10) = 1.0.
                toSend += (stopwatch.ElapsedMilliseconds - lastTime) / (1000d / _settings.DataPointsPerSecond);
                lastTime = stopwatch.ElapsedMilliseconds;
                if (_isScriptPaused)
                {
                    // Rows accrued while paused are discarded, and lastTime keeps advancing, so
                    // resuming does not produce a burst.
                    toSend = 0;
                }
                // Only a strictly greater count sends a row, leaving between 0 and 1 for the next
                // step; with 1.0 carried over, the next +1.0 makes 2.0, which sends one row and
                // leaves 1.0.
                while (toSend > 1)
                {
                    await _messages.Writer.WriteAsync(new OutputDataMessage
                    {
                        ChannelTag = ChannelTag,
                        File = "Generated.txt",
                        Time = i.ToString(),
                        MsgCount = i.ToString(),
                        Save = 1,
                        Data = Enumerable.Range(0, 32).Select(e => e == 1 ? lastTime + noise + offset : (double)lastTime)
                            .Append(lastTime / 1000d)
                            .Select(ms => ms.ToString(CultureInfo.InvariantCulture)).JoinBy("\u007f")

                    }).ConfigureAwait(false);
                    toSend--;
                }

                // The 100 ms pause sets the loop's pace; rows owed for that time are caught up on
                // the next pass.
                await Task.Delay(100).ConfigureAwait(false);
            }
        }

        if (_isScriptRunning)
        {
            await _messages.Writer.WriteAsync(new ScriptExecutionStateMessage
            {
                ChannelTag = ChannelTag,
                ExecutionState = "Finished"
            }).ConfigureAwait(false);
        }
    }

    private async Task TryStopScriptAsync()
    {
        _isScriptRunning = false;
        await _messages.Writer.WriteAsync(new ScriptExecutionStateMessage
        {
            ChannelTag = ChannelTag,
            ExecutionState = "Finished"
        }).ConfigureAwait(false);
    }

    private Task TryCancelScriptAsync()
    {
        if (_isScriptRunning)
        {
            // The background loop sees the cleared flag on its next iteration and stops sending
            // rows.
            _isScriptRunning = false;
        }

        return Task.CompletedTask;
    }
}
