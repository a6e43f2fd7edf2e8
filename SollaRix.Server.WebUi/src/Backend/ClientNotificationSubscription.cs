/*
 * Streams list-change events for one entity type from a SignalR hub and republishes them on a
 * Subject as Result values. StartAsync cancels any earlier run, creates a fresh token source and
 * starts the read loop on a long-running task. The loop sends the serialized query to the hub's
 * SubscribeToList stream, marks itself connected and forwards each event until the stream ends,
 * fails or is cancelled. Dispose cancels the loop and disposes the Subject.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.Results;
using Microsoft.AspNetCore.SignalR.Client;
using System.Reactive.Subjects;

namespace SollaRix.Server.WebUi.Backend;

public class ClientNotificationSubscription : IClientSubscription
{
    private bool _connected;
    private CancellationTokenSource? _cancellation;
    public bool IsConnected => _connected;
    public string EntityType { get; }
    public Subject<Result<ClientEntityListEvent>> Subject { get; } = new();
    private readonly IQuery _query;

    public ClientNotificationSubscription(string entityType, IQuery query)
    {
        EntityType = entityType;
        _query = query;
    }

    public void Dispose()
    {
        _cancellation?.Cancel();
        Subject.Dispose();
    }

    public async Task StartAsync(HubConnection connection)
    {
        _cancellation?.Cancel();
        _cancellation = new();

        // The outer task completes once the async lambda reaches its first pending await, so
        // StartAsync returns while the read loop keeps running; the inner task is discarded.
        _ = await Task.Factory.StartNew(async () => await RunInternalAsync(connection, _cancellation).ConfigureAwait(false), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ConfigureAwait(false);
    }

    private async Task RunInternalAsync(HubConnection connection, CancellationTokenSource cancellation)
    {
        if (cancellation.IsCancellationRequested) return;
        // Returns without opening a second stream while an earlier loop is still reading.
        if (_connected) return;

        try
        {
            var queryArgumentsJson = _query.SerializeWithApplicationOptions<object>();
            var channel = await connection.StreamAsChannelAsync<ClientEntityListEvent>("SubscribeToList", EntityType, _query.GetType().Name, queryArgumentsJson, "internal", cancellation.Token).ConfigureAwait(false);
            _connected = true;
            await foreach (var ele in channel.ReadAllAsync(cancellation.Token).ConfigureAwait(false))
            {
                try
                {
                    Subject.OnNext(Result.Ok(ele));
                }
                catch (Exception e)
                {
                    // A subscriber that throws is turned into a failed Result, so the loop keeps
                    // reading instead of ending.
                    Subject.OnNext(Result.Fail<ClientEntityListEvent>(e, "Could not pass list event"));
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            Subject.OnNext(Result.Fail<ClientEntityListEvent>(e, "Error listening to subscription"));
        }

        // Reset after the stream ends, is cancelled or reports an error, so a later StartAsync can
        // open it again.
        _connected = false;
    }
}
