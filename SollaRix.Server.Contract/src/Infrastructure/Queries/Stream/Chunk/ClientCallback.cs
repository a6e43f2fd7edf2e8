/*
 * Bundles three asynchronous callbacks supplied by a client: one for when a stream finishes, one
 * for live-state changes that receives the new flag, and one that receives each appended item. All
 * three are fixed at construction.
 */
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk;

public class ClientCallback<TData>
{
    public ClientCallback(Func<Task> finishedCallback, Func<bool, Task> isLiveChangedCallback,
        Func<TData, Task> appendCallback)
    {
        FinishedCallback = finishedCallback;
        IsLiveChangedCallback = isLiveChangedCallback;
        AppendCallback = appendCallback;
    }

    public Func<Task> FinishedCallback { get; }
    public Func<bool, Task> IsLiveChangedCallback { get; }
    public Func<TData, Task> AppendCallback { get; }
}
