/*
 * Reports how many bytes moved over one connection in one direction, as a pipeline message with
 * its own event id and local creation time. The explicit constructor and Deconstruct follow the
 * shape of a positional record, so instances are built positionally and can be taken apart with
 * deconstruction.
 */
using NorraVio.Infrastructure.Enums;
using NorraVio.Infrastructure.Pipeline;
using System;

namespace NorraVio.Infrastructure.Messages;

public sealed record BytesTransferredMessage : IPipelineMessage
{
    public BytesTransferredMessage(Guid ConnectionId,
                                   long BytesTransferred,
                                   DirectionType Type)
    {
        this.ConnectionId = ConnectionId;
        this.BytesTransferred = BytesTransferred;
        this.Type = Type;
    }

    public Guid ConnectionId { get; init; }

    public long BytesTransferred { get; init; }

    public DirectionType Type { get; init; }

    public Guid EventId { get; set; } = Guid.NewGuid();

    public DateTimeOffset Created { get; set; } = DateTimeOffset.Now;

    /// <summary>
    /// Outputs the values in constructor order, so deconstructing gives back the arguments in the
    /// order they were passed.
    /// </summary>
    public void Deconstruct(out Guid ConnectionId,
                            out long BytesTransferred,
                            out DirectionType Type)
    {
        ConnectionId = this.ConnectionId;
        BytesTransferred = this.BytesTransferred;
        Type = this.Type;
    }
}
