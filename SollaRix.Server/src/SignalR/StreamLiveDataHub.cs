/*
 * A SignalR hub with two streaming methods, one for connection-matrix data and one for
 * script-progress data. Each method creates a bounded channel and builds a StreamLiveData for the
 * one registry that supports the requested type. It starts that stream writing into the channel's
 * writer and returns the reader, which SignalR streams to the caller. When the connection drops,
 * the hub stops whichever of the two streams this instance created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.SignalR;

public class StreamLiveDataHub : Hub<IStreamReader>, IStreamReader
{
    private readonly ILogger<StreamLiveDataHub> _logger;
    private readonly IList<ILiveDataRegistry> _registries;
    /// <summary>
    /// Null until GetConnectionMatrixStreamReader runs on this instance; OnDisconnectedAsync checks
    /// for null before stopping it.
    /// </summary>
    private StreamLiveData<ConnectionMatrixLiveData>? _connectionMatrixStream;
    /// <summary>
    /// Null until GetScriptProgressStreamReader runs on this instance; OnDisconnectedAsync checks
    /// for null before stopping it.
    /// </summary>
    private StreamLiveData<ScriptProgressLiveData>? _scriptProgressStream;

    public StreamLiveDataHub(ILogger<StreamLiveDataHub> logger, IList<ILiveDataRegistry> registries)
    {
        _logger = logger;
        _registries = registries;
    }

    [HubMethodName(nameof(GetConnectionMatrixStreamReader))]
    public ChannelReader<ConnectionMatrixLiveData> GetConnectionMatrixStreamReader(Guid experimentId,
        Guid composerId, Guid experimentCellId, CancellationToken token)
    {
        _logger.LogInformation(
            "LiveDataStream-{Client}-{Name} => Starting, ExperimentId: {ExperimentId}, ComposerId: {ComposerId}, ExperimentCellId: {ExperimentCellId}",
            Context.ConnectionId, "ConnectionMatrix", experimentId, composerId, experimentCellId);

        // Declare the channel
        var channel = Channel.CreateBounded<ConnectionMatrixLiveData>(new BoundedChannelOptions(100)
        {
            SingleReader = true,
            SingleWriter = true,
            FullMode = BoundedChannelFullMode.DropOldest
        });

        // Single throws InvalidOperationException if no registry, or more than one, reports
        // support for ConnectionMatrixLiveData.
        _connectionMatrixStream = new StreamLiveData<ConnectionMatrixLiveData>(_logger, _registries.Single(item =>
            item.IsTypeSupported<ConnectionMatrixLiveData>()), new StreamLiveDataConfig
        {
            ExperimentCellId = experimentCellId,
            ClientId = Context.ConnectionId,
            ComposerId = composerId,
            ExperimentId = experimentId
        });

        // The start is not awaited, so the reader goes back to SignalR at once while the stream
        // goes on filling the writer.
        _connectionMatrixStream.StartAsync(channel.Writer, token, "ConnectionMatrix");

        // The capacity is 100 with DropOldest, so a slow client never blocks the writer: a 101st
        // unread item evicts the oldest one. SingleReader and SingleWriter declare one consumer
        // and one producer.
        return channel.Reader;
    }

    [HubMethodName(nameof(GetScriptProgressStreamReader))]
    public ChannelReader<ScriptProgressLiveData> GetScriptProgressStreamReader(Guid experimentId, Guid composerId,
        Guid experimentCellId, CancellationToken token)
    {
        _logger.LogInformation(
            "LiveDataStream-{Client}-{Name} => Starting, ExperimentId: {ExperimentId}, ComposerId: {ComposerId}, ExperimentCellId: {ExperimentCellId}",
            Context.ConnectionId, "ScriptProgress", experimentId, composerId, experimentCellId);

        // Declare the channel
        var channel = Channel.CreateBounded<ScriptProgressLiveData>(new BoundedChannelOptions(100)
        {
            SingleReader = true,
            SingleWriter = true,
            FullMode = BoundedChannelFullMode.DropOldest
        });

        // Single throws if zero or several registries support ScriptProgressLiveData.
        _scriptProgressStream = new StreamLiveData<ScriptProgressLiveData>(_logger, _registries.Single(item =>
            item.IsTypeSupported<ScriptProgressLiveData>()), new StreamLiveDataConfig
        {
            ExperimentCellId = experimentCellId,
            ClientId = Context.ConnectionId,
            ComposerId = composerId,
            ExperimentId = experimentId
        });

        // Unlike the connection-matrix method, the returned task is handed to DoNotWait with the
        // logger instead of being awaited.
        _scriptProgressStream.StartAsync(channel.Writer, token, "ScriptProgress").DoNotWait(_logger);

        return channel.Reader;
    }

    public override Task OnConnectedAsync()
    {
        _logger.LogTrace("LiveDataStream-{Client} => Client connected", Context.ConnectionId);
        return base.OnConnectedAsync();
    }

    public override async Task OnDisconnectedAsync(Exception exception)
    {
        _logger.LogTrace(exception, "LiveDataStream-{Client} => Client disconnected", Context.ConnectionId);

        // Each stream is stopped only if it was created, and connection matrix is stopped before
        // script progress.
        if (_connectionMatrixStream is not null) await _connectionMatrixStream.StopAsync().ConfigureAwait(false);
        if (_scriptProgressStream is not null) await _scriptProgressStream.StopAsync().ConfigureAwait(false);

        await base.OnDisconnectedAsync(exception).ConfigureAwait(false);
    }
}
