/*
 * Drives a BoardConnection through its states with fakes for the hardware link, the firmware
 * detector and the updater factory, then reads BoardStateChanged messages off the connection's
 * Messages channel until an expected final state turns up. Every test that builds a connection
 * goes through Create, which passes one shared ChannelTag and a five-minute TimeSpan. The
 * detector's two version numbers decide whether the update path runs. One test uses a real
 * HardwareCommunication over an FtdiDevice instead, to see what StopAsync does to a command
 * sequence written before it.
 */
using System.Reactive.Subjects;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using NorraVio.Board;
using NorraVio.Board.Decoders;
using NorraVio.Board.FirmwareDetect;
using NorraVio.Board.FirmwareUpdate;
using NorraVio.Board.Messages;
using NorraVio.Ftdi.FluentInterface;
using NorraVio.Ftdi.Ftdi;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Hardware.Messages;

namespace NorraVio.Tests.Libraries;

public class BoardConnectionTests
{
    /// <summary>
    /// Used by every connection and by the real HardwareCommunication; the number 17 here is also
    /// the first argument of the frame FakeHardware emits.
    /// </summary>
    private static readonly ChannelTag Channel = new("1-1", "1", "2", 17, "PAM32_V23_A0009 B", "3");

    [Fact]
    public async Task Up_to_date_firmware_leads_to_connected_once_the_board_reports_init_completed()
    {
        var hardware = new FakeHardware();
        var updaters = new FakeUpdaterFactory(FirmwareUpdaterResult.Success);
        // Available and installed are both 7, so the update path should not run and
        // updaters.Created is expected to stay at 0.
        await using var connection = Create(new FakeDetector(available: 7, installed: 7), hardware, updaters);

        await connection.StartAsync();
        var states = await ReadStatesUntilAsync(connection, BoardConnectionStates.Connected);

        // The whole sequence, in order, from UninitializedHardware onward; FakeHardware.ResetAsync
        // pushes the init completed frame on each reset, and that frame is what the Initializing
        // state is waiting for.
        Assert.Equal(
            [BoardConnectionStates.UninitializedHardware, BoardConnectionStates.CheckFirmware, BoardConnectionStates.Connecting,
                BoardConnectionStates.Initializing, BoardConnectionStates.Connected],
            states);
        Assert.Equal(0, updaters.Created);
        Assert.True(hardware.Started);
    }

    [Fact]
    public async Task Outdated_firmware_that_no_attempt_finds_a_board_for_ends_in_not_found()
    {
        var updaters = new FakeUpdaterFactory(FirmwareUpdaterResult.NotFound);
        // Available 8 is newer than installed 7, so the update path runs, and every updater the
        // factory hands out answers NotFound.
        await using var connection = Create(new FakeDetector(available: 8, installed: 7), new FakeHardware(), updaters);

        await connection.StartAsync();
        var states = await ReadStatesUntilAsync(connection, BoardConnectionStates.NotFound);

        // states[^2] is the state just before NotFound, so the failure must come straight after
        // the firmware check with no other state in between.
        Assert.Equal(BoardConnectionStates.CheckFirmware, states[^2]);
        // Created counts each call to the factory's Create, so 5 means five update attempts were
        // made before the connection gave up.
        Assert.Equal(5, updaters.Created);
    }

    [Fact]
    public async Task Stop_request_before_the_board_link_is_opened_still_queues_the_reset_notice()
    {
        // Never started: the reset is requested while no hardware link has been opened.
        var connection = Create(new FakeDetector(available: 7, installed: 7), new FakeHardware(),
            new FakeUpdaterFactory(FirmwareUpdaterResult.Success));

        await connection.TechnicalResetAsync(ResettedCustomBoardMessage.ReasonStopCurrentScript);

        // The notice is already in Messages without any StartAsync, so the synchronous TryRead is
        // enough to take it.
        Assert.True(connection.Messages.TryRead(out var message));
        Assert.Equal(ResettedCustomBoardMessage.ReasonStopCurrentScript, Assert.IsType<ResettedCustomBoardMessage>(message).Reason);
    }

    [Fact]
    public async Task Stopping_the_hardware_link_fails_the_command_sequences_still_queued()
    {
        // A real HardwareCommunication that is never started; the test checks that StopAsync
        // faults the task of a sequence written before the stop.
        await using var hardware = new HardwareCommunication(NullLogger<HardwareCommunication>.Instance,
            new FluentFtdi(new FtdiDevice(), NullLogger<FluentFtdi>.Instance), new HardwareCommunicationInput(Channel));
        var sequence = SerialCommandSequence.CreatePrintHardwareInfo();
        hardware.WriteCommand(sequence);

        await hardware.StopAsync();

        Assert.True(sequence.TaskCompletionSource.Task.IsFaulted);
    }

    private static BoardConnection Create(FakeDetector detector, FakeHardware hardware, FakeUpdaterFactory updaters) =>
        new(new BoardConnectionInput(Channel, TimeSpan.FromMinutes(5)), NullLogger<BoardConnection>.Instance,
            new FakeHardwareFactory(hardware), new FakeDetectFactory(detector), new BoardMessageDecoder(), updaters);

    /// <summary>
    /// Collects states from BoardStateChanged messages and skips all other messages until the last
    /// one collected equals last. The Count == 0 check keeps the loop running when last is the
    /// enum's default value, because LastOrDefault on an empty list returns that default. The
    /// 20-second token makes ReadAsync throw OperationCanceledException instead of hanging when the
    /// state never arrives.
    /// </summary>
    private static async Task<List<BoardConnectionStates>> ReadStatesUntilAsync(BoardConnection connection, BoardConnectionStates last)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        var states = new List<BoardConnectionStates>();
        while (states.LastOrDefault() != last || states.Count == 0)
        {
            if (await connection.Messages.ReadAsync(timeout.Token) is BoardStateChanged changed)
            {
                states.Add(changed.State);
            }
        }

        return states;
    }

    private sealed class FakeDetector(int available, int installed) : IFirmwareDetector
    {
        public Task<int?> DetectInstalledVersionAsync(TimeSpan timeout) => Task.FromResult<int?>(installed);
        public Task<int?> DetectAvailableVersionAsync() => Task.FromResult<int?>(available);
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    private sealed class FakeDetectFactory(FakeDetector detector) : IFirmwareDetectFactory
    {
        public IFirmwareDetector Create(FirmwareDetectInput input) => detector;
    }

    /// <summary>
    /// Acts as both factory and updater: Create counts the call and returns this same object, and
    /// UpdateAsync returns the fixed result whatever the retry number.
    /// </summary>
    private sealed class FakeUpdaterFactory(FirmwareUpdaterResult result) : IFirmwareUpdaterFactory, IFirmwareUpdater
    {
        public int Created { get; private set; }
        public IObservable<FirmwareResult<UpdateStatus>> UpdateStatus { get; } = new Subject<FirmwareResult<UpdateStatus>>();
        public string FirmwareVersion => "8";
        public bool IsFirmwareAvailable => true;

        public IFirmwareUpdater Create(FirmwareUpdaterInput input)
        {
            Created++;
            return this;
        }

        public Task<FirmwareUpdaterResult> UpdateAsync(int retry) => Task.FromResult(result);
        public void Dispose() { }
    }

    /// <summary>
    /// Both methods hand out the single FakeHardware, so the test can inspect the exact instance
    /// the connection used.
    /// </summary>
    private sealed class FakeHardwareFactory(FakeHardware hardware) : IHardwareCommunicationFactory
    {
        public Task<IHardwareCommunication> CreateAsync(HardwareCommunicationInput input) => Task.FromResult(Create(input));
        public IHardwareCommunication Create(HardwareCommunicationInput input) => hardware;
    }

    /// <summary>
    /// A board that answers each reset with the init completed frame, as the firmware does.
    /// </summary>
    private sealed class FakeHardware : IHardwareCommunication
    {
        private readonly Subject<IHardwareMessage> _messages = new();
        public IObservable<IHardwareMessage> Messages => _messages;
        public bool IsInitialized { get; set; }
        public int CommandSequenceLength => 0;
        public bool Started { get; private set; }

        public Task StartAsync()
        {
            Started = true;
            return Task.CompletedTask;
        }

        public Task StopAsync() => Task.CompletedTask;

        public Task ResetAsync()
        {
            _messages.OnNext(new ByteArrayMessage(17, Encoding.Latin1.GetBytes("\x01InitCompleted\x02{}")));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completes each sequence at once, so no command waits for a board answer.
        /// </summary>
        public void WriteCommand(SerialCommandSequence commandSequence) => commandSequence.TaskCompletionSource.TrySetResult();
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }
}
