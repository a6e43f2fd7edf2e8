/*
 * Combines, for one connection, a set of multimeter readings and its sent and received byte counts
 * into one pipeline message with its own event id and local creation time.
 */
using NorraVio.Infrastructure.Pipeline;
using System;

namespace NorraVio.Infrastructure.Messages;

public record ChannelStatisticsMessage
    (Guid ConnectionId, MultimeterMessage Multimeter, SendReceivedTransferredMessage SendReceivedTransferred) : IPipelineMessage
{
    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;
}

public record MultimeterMessage()
{
    public decimal V12 { get; init; }

    public decimal V1R { get; init; }

    public decimal V2R { get; init; }

    public decimal I12 { get; init; }

    public decimal I1R { get; init; }

    public decimal I2R { get; init; }
}

public record SendReceivedTransferredMessage()
{
    public long BytesSend { get; init; }

    public long BytesReceived { get; init; }
}
