/*
 * Carries a raw byte payload and a numeric location value through the pipeline, and stamps each
 * message with a new event id and the local creation time.
 */
using NorraVio.Infrastructure.Pipeline;
using System;
using System.Collections.Immutable;

namespace NorraVio.Infrastructure.Messages;

public sealed record ByteArrayMessage : IPipelineMessage
{
    public ByteArrayMessage(uint locId, byte[] dataFromHardware)
    {
        // ImmutableArray.Create copies the array, so later writes to the caller's buffer leave the
        // message unchanged.
        DataFromHardware = ImmutableArray.Create(dataFromHardware);
        LocId = locId;
    }

    public ImmutableArray<byte> DataFromHardware { get; }

    public uint LocId { get; set; }

    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}
