/*
 * Pairs a stream event with the checkpoint recorded for it; both are fixed at construction.
 */
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public class PositionWithStreamData
{
    public PositionWithStreamData(IStreamEvent streamEvent, PositionSavePoint positionSavePoint)
    {
        StreamEvent = streamEvent;
        PositionSavePoint = positionSavePoint;
    }

    public IStreamEvent StreamEvent { get; }

    public PositionSavePoint PositionSavePoint { get; }
}
