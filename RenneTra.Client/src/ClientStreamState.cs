/*
 * Init-only snapshot of a client stream: items queued, buffer state, and per-second creation and
 * server transfer rates.
 */
using RenneTra.Shared.Data;

namespace RenneTra.Client
{
    public record ClientStreamState
    {
        public ulong ItemsInQueue { get; init; }
        public BufferState BufferState { get; init; }
        public int RateOfItemsCreatedByControllerPerSecond { get; init; }
        public int RateOfItemsTransferredToServerPerSecond { get; init; }
    }
}
