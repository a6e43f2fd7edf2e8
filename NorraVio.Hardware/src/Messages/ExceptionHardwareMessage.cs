/*
 * Reports a HardwareCommunicationException for the device at a location id, stamped with a new
 * event id and local creation time.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Hardware.Messages;

public sealed record ExceptionHardwareMessage : IHardwareMessage
{
    public ExceptionHardwareMessage(uint locId, HardwareCommunicationException exception)
    {
        LocId = locId;
        Exception = exception;
    }

    public uint LocId { get; set; }

    public HardwareCommunicationException Exception { get; }

    /// <summary>
    /// Each instance gets its own EventId, so two reports of the same exception stay distinct.
    /// </summary>
    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
