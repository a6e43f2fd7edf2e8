/*
 * Contract for a running board connection. It starts and stops the connection and gives decoded
 * board messages through a channel reader. Serial command sequences can be sent with or without
 * awaiting, and the link or board can be reset with a stated reason.
 */
using System.Threading.Channels;
using NorraVio.Board.Messages;
using NorraVio.Hardware.Commands;
using UsbConnectionState = NorraVio.Hardware.HardwareCommunications.UsbConnectionState;

namespace NorraVio.Board;

public interface IBoardConnection : IAsyncDisposable
{
    UsbConnectionState State { get; }
    BoardConnectionInput Input { get; }
    ChannelReader<IBoardMessage> Messages { get; }
    Task StartAsync();
    Task StopAsync();
    Task ExecuteCommandSequenceAsync(SerialCommandSequence commandSequence);
    void ExecuteCommandSequence(SerialCommandSequence commandSequence);
    Task TechnicalResetAsync(string reason);
    Task BoardResetAsync(string reason);
}
