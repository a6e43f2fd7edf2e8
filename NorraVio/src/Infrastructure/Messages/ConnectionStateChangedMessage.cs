/*
 * Positional record wrapping only a USB connection state, with no event id or timestamp.
 */
using System.Threading.Channels;
using NorraVio.Device.Connections.Usb;

namespace NorraVio.Infrastructure.Messages;

public sealed record ConnectionStateChangedMessage (UsbConnectionStates State) 
{
    /// <summary>
    /// This replaces the generated property and is initialised from the positional parameter.
    /// </summary>
    public UsbConnectionStates State { get; init; } = State;
}
