using NorraVio.Hardware.Commands;
using NorraVio.Hardware.Messages;

namespace NorraVio.Hardware.HardwareCommunications;

/// <summary>
/// The serial link to one channel: commands are queued with WriteCommand, and received frames,
/// byte counts and errors come out on Messages.
/// </summary>
public interface IHardwareCommunication : IAsyncDisposable
{
    IObservable<IHardwareMessage> Messages { get; }

    bool IsInitialized { get; set; }

    int CommandSequenceLength { get; }

    Task StartAsync();

    Task StopAsync();

    Task ResetAsync();

    void WriteCommand(SerialCommandSequence commandSequence);
}
