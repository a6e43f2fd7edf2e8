/*
 * Checks that disposing a WorkerBoard ends its Messages observable with OnCompleted and not
 * OnError. The board under test sits on a connection whose disposal takes 200 milliseconds.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Channels;
using NorraVio.Board;
using NorraVio.Board.Messages;
using NorraVio.Hardware.Commands;
using NorraVio.Hardware.HardwareCommunications;
using NorraVio.Worker;

namespace NorraVio.Tests.Libraries;

public class WorkerBoardTests
{
    [Fact]
    public async Task Disposing_a_board_completes_its_message_stream_without_an_error()
    {
        var board = new WorkerBoard(new SlowClosingBoard());
        // Materialize turns completion and error into ordinary values, so the first non-OnNext
        // notification shows which of the two ended the stream. Subscribing before disposal makes
        // sure the end is not missed.
        var end = board.Messages.Materialize().FirstAsync(n => n.Kind != NotificationKind.OnNext).ToTask();

        await board.DisposeAsync();

        Assert.Equal(NotificationKind.OnCompleted, (await end).Kind);
    }

    /// <summary>
    /// A board whose link takes a moment to close, as the hardware link does.
    /// </summary>
    private sealed class SlowClosingBoard : IBoardConnection
    {
        /// <summary>
        /// Nothing is ever written to this channel or completed, so the only way the board's
        /// message stream ends is through disposal.
        /// </summary>
        private readonly Channel<IBoardMessage> _messages = Channel.CreateUnbounded<IBoardMessage>();
        /// <summary>
        /// State throws if it is read. Every other member except disposal does nothing and
        /// completes at once.
        /// </summary>
        public UsbConnectionState State => throw new NotSupportedException();
        public BoardConnectionInput Input { get; } = new(new ChannelTag("1-1", "1", "2", 17, "PAM32_V23_A0009 B", "3"), TimeSpan.FromMinutes(5));
        public ChannelReader<IBoardMessage> Messages => _messages.Reader;
        public Task StartAsync() => Task.CompletedTask;
        public Task StopAsync() => Task.CompletedTask;
        public Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence) => Task.CompletedTask;
        public void ExecuteCommandSequence(SerialCommandSequence commandSequence) { }
        public Task TechnicalResetAsync(string reason) => Task.CompletedTask;
        public Task BoardResetAsync(string reason) => Task.CompletedTask;
        /// <summary>
        /// The delay keeps the connection's disposal pending while the board shuts down, which is
        /// the case this test covers.
        /// </summary>
        public async ValueTask DisposeAsync() => await Task.Delay(200);
    }
}
