/*
 * Holds the same data as ExceptionHardwareMessage, but as its own record type it can be matched
 * separately, for the case where hardware was stopped by the error.
 */
using NorraVio.Hardware.HardwareCommunications;

namespace NorraVio.Hardware.Messages;

public sealed record StoppedHardwareOnErrorMessage : IHardwareMessage
{
    public StoppedHardwareOnErrorMessage(uint locId, HardwareCommunicationException exception)
    {
        LocId = locId;
        Exception = exception;
    }

    public uint LocId { get; set; }

    public HardwareCommunicationException Exception { get; }

    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
