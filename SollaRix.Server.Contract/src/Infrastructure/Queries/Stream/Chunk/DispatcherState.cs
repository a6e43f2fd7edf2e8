/*
 * Pair of flags reporting whether a dispatcher exists and whether it is live.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class DispatcherState
{
    public DispatcherState(bool exists, bool isLive)
    {
        Exists = exists;
        IsLive = isLive;
    }

    public bool Exists { get; set; }
    public bool IsLive { get; set; }
}
