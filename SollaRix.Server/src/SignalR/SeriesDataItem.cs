/*
 * Wraps one series-data result with a flag marking whether it is live.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

namespace SollaRix.Server.SignalR;

public class SeriesDataItem
{
    public SeriesData Result { get; set; } = default!;
    public bool IsLive { get; set; }
}
