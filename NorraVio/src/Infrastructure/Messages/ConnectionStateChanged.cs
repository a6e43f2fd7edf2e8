/*
 * Pipeline message reporting a connection's new USB state and board type. It has no constructor,
 * so values come from an object initializer.
 */
using System;
using NorraVio.Device.Connections.Usb;
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Infrastructure.Messages;

public sealed record ConnectionStateChanged  :IPipelineMessage
{
    /// <summary>
    /// If it is not set, this stays Guid.Empty, and State and BoardType stay at their enum's zero
    /// value.
    /// </summary>
    public Guid ConnectionId { get; set; }
    public UsbConnectionStates State { get; set; }
    public Guid EventId { get; set; } = Guid.NewGuid();
    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
    public BoardTypeEnum BoardType { get; set; }
}
