/*
 * Wraps a raw buffer read from hardware with its location id, a fresh event id and a local
 * creation time.
 */
using System.Collections.Immutable;

namespace NorraVio.Hardware.Messages;

public sealed record ByteArrayMessage : IHardwareMessage
{
    public ByteArrayMessage(uint locId, byte[] dataFromHardware)
    {
        // ImmutableArray.Create copies the array, so later writes to the caller's buffer don't
        // change the message.
        DataFromHardware = ImmutableArray.Create<byte>(dataFromHardware);
        LocId = locId;
    }

    public ImmutableArray<byte> DataFromHardware { get; }

    public uint LocId { get; set; }

    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
