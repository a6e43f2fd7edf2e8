/*
 * Keeps one SignalR hub connection from the web client to the server and exposes its state,
 * queries, commands and live subscriptions. The constructor calls Connect, which builds the hub
 * and starts a timer; every five seconds the timer retries a stopped connection. Each retry first
 * checks that the client version matches the server's, then starts the hub, restarts every
 * registered subscription and publishes Connected with the host name. Subscribe and Stream
 * register entries in a shared dictionary so that each reconnect can start them again. Queries
 * return Result values, while commands throw wrapped exceptions.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Streams;
using SollaRix.Server.Domain.Systems.Contract.Statistics;
using SollaRix.Server.Domain.Systems.Contract.Versions;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Json;
using SollaRix.Server.Utils.Common.MessagePack;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Types;
using SollaRix.Server.WebUi.Settings;
using Flurl;
using Flurl.Http;
using MessagePack.Resolvers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Backend;

public class ServerConnection : IServerConnection, IAsyncDisposable
{
    /// <summary>
    /// Starts as Disconnected, and as a BehaviorSubject it replays the latest state, so a page that
    /// subscribes late still sees the current connection state.
    /// </summary>
    private readonly BehaviorSubject<ServerConnectionResult>
        _isConnected = new(new ServerConnectionResult(ServerConnectionState.Disconnected));

    /// <summary>
    /// Replays its latest value to each new subscriber and holds null until a value is pushed.
    /// </summary>
    private readonly BehaviorSubject<ServerInfo?> _serverInfo = new(null);
    private readonly NavigationManager _navigationManager;
    private readonly ILogger<ServerConnection> _logger;
    private readonly ITypeFinder<IServerDto> _typeFinder;
    /// <summary>
    /// Holds every live subscription from Subscribe and Stream. TryConnectAsync walks this
    /// dictionary to start each entry on the freshly started hub.
    /// </summary>
    private readonly ConcurrentDictionary<string, IClientSubscription> _subscriptions = new();
    private HubConnection? _connection;
    private IDisposable? _reconnector;
    /// <summary>
    /// Caches the host name from the last successful connect so the Reconnected handler can publish
    /// it without a new query.
    /// </summary>
    private string? _hostName;
    /// <summary>
    /// Set after the first failed retry and cleared on success, so an outage logs one warning
    /// instead of one every five seconds.
    /// </summary>
    private bool _reconnectErrorLogged;

    public ServerConnection(NavigationManager navigationManager, ILogger<ServerConnection> logger,
        ITypeFinder<IServerDto> typeFinder)
    {
        _navigationManager = navigationManager;
        _logger = logger;
        _typeFinder = typeFinder;
        // We need to connect explicitly as we are in a constructor and there is no await here
#pragma warning disable DISP005
        Connect();
#pragma warning restore DISP005
    }

    public IObservable<ServerConnectionResult> IsConnected => _isConnected;
    public IObservable<ServerInfo?> ServerInfo => _serverInfo;

    private void Connect()
    {
        // An empty ServerUrl setting means the server is the same origin that served the page.
        var restUri = string.IsNullOrWhiteSpace(AppSettings.ServerUrl)
            ? new Uri(_navigationManager.BaseUri, UriKind.Absolute)
            : new Uri(AppSettings.ServerUrl);
        _connection = CreateConnection(restUri);

        // Handles a drop after a successful start, including a ServerTimeout expiry. It only
        // publishes Disconnected; the timer's next tick starts the hub again.
        _connection.Closed += exception =>
        {
            if (exception != null) _logger.LogWarning("Connection closed: {Message}", exception.Message);

            _isConnected.OnNext(new ServerConnectionResult(ServerConnectionState.Disconnected));
            return Task.CompletedTask;
        };

        _connection.Reconnected += _ =>
        {
            _isConnected.OnNext(new ServerConnectionResult(ServerConnectionState.Connected, _hostName));
            return Task.CompletedTask;
        };

        try
        {
            // The timer fires at once and then every five seconds, so the first connect attempt
            // begins right away without awaiting anything in the constructor. Each tick is ignored
            // unless the hub is Disconnected.
            _reconnector = Observable.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(5)).SelectTryAsync(async _ =>
                {
                    await TryReconnectAsync().ConfigureAwait(false);
                })
                .SubscribeResult(_logger, "Reconnecting to server");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Error connecting to the server");
            throw;
        }
    }

    private HubConnection CreateConnection(Uri restUri)
    {
        var uri = new Uri(restUri, "webclienthub");
        var builder = new HubConnectionBuilder()
            .WithUrl(uri, o =>
            {
                // 1024 * 1024 * 20 = 20,971,520 bytes, which allows large entity lists and stream
                // batches in one message.
                o.ApplicationMaxBufferSize = 1024 * 1024 * 20;
                o.TransportMaxBufferSize = 1024 * 1024 * 20;
            })
            .AddMessagePackProtocol(options =>
            {
                // Resolvers are tried in order after the custom dictionary formatter. The typeless
                // resolver carries type information, so values declared as object, such as query
                // results and entity items, come back as their concrete types for the casts below.
                var resolver = CompositeResolver.Create(
                    formatters: [new SafeDictionaryFormatter()],
                    resolvers:
                    [
                        TypelessContractlessStandardResolver.Instance,
                        ContractlessStandardResolver.Instance,
                        StandardResolver.Instance
                    ]
                );
                options.SerializerOptions = MessagePack.MessagePackSerializerOptions.Standard.WithResolver(resolver);
            });
        var connection = builder.Build();
        // The client pings every 30 seconds and treats the server as gone after two minutes of
        // silence, which then raises Closed.
        connection.KeepAliveInterval = TimeSpan.FromSeconds(30);
        connection.ServerTimeout = TimeSpan.FromMinutes(2);
        return connection;
    }

    /// <summary>
    /// Reduces an entity list event to one value: the first Set item, or else the first Updated
    /// item. An event carrying only Added or Removed items throws inside the selector.
    /// </summary>
    public IObservable<Result<T>> SubscribeSingle<T>(ISingleQuery<T> query)
    {
        return Subscribe(query)
            .SelectResult(i =>
            {
                if (i.Set.Any()) return (T)i.Set.First().Value;
                if (i.Updated.Any()) return (T)i.Updated.First().Value;
                throw new Exception("Single query result did not have any item in Set or Updated");
            });
    }

    public IObservable<Result<T>> SubscribeSingle<T>(ISubscribableSingleQuery<T> query)
    {
        return Subscribe(query)
            .SelectResult(i =>
            {
                if (i.Set.Any()) return (T)i.Set.First().Value;
                if (i.Updated.Any()) return (T)i.Updated.First().Value;
                throw new Exception("Single query result did not have any item in Set or Updated");
            });
    }

    /// <summary>
    /// The query type must carry an entity information name, which becomes part of the subscription
    /// key. A new Guid keeps two identical queries as separate entries.
    /// </summary>
    public IObservable<Result<ParsedEntityListEvent>> Subscribe(IQuery query)
    {
        var name = query.GetEntityInfoName() ??
                   throw new NotSupportedException(query.GetType().Name + " needs a EntityInformationAttribute");
        var subscriptionKey = $"{name}-{Guid.NewGuid()}";
        var subscription = new ClientNotificationSubscription(name, query);
        // The entry is registered when this method is called, not when the observable is
        // subscribed, and it stays registered until the subscription returned below is disposed.
        _subscriptions[subscriptionKey] = subscription;

        return Observable.Create<Result<ParsedEntityListEvent>>(async (observer, _) =>
        {
            subscription
                .Subject
                .SelectResult(i =>
                {
                    // The server sends only a type name; an unknown name fails this event instead
                    // of producing untyped values.
                    var type = _typeFinder.FindType(i.ValueType);
                    if (type == null)
                        throw new Exception("Type for ValueType not found " + i.ValueType);
                    return new ParsedEntityListEvent
                    {
                        ValueType = type,
                        Set = i.Set?.Select(item => Parse(item, type)).ToArray() ?? [],
                        Added = i.Added?.Select(item => Parse(item, type)).ToArray() ?? [],
                        Updated = i.Updated?.Select(item => Parse(item, type)).ToArray() ?? [],
                        Removed = i.Removed?.Select(Parse).ToArray() ?? [],
                        Order = i.Order,
                        TotalCount = i.TotalCount,
                        ServerProcessingMilliseconds = i.ServerDurationMilliseconds
                    };
                }, "Parse entity event from server")
                .Subscribe(observer);

            // If the hub is not connected yet, nothing is started here; TryConnectAsync starts
            // every registered entry after the next successful StartAsync.
            if (_connection?.State == HubConnectionState.Connected)
                await subscription.StartAsync(_connection).ConfigureAwait(false);

            return Disposable.Create(() =>
            {
                // Disposing the client subscription and removing its key keeps later reconnects
                // from starting it again.
                subscription.Dispose();
                _subscriptions.TryRemove(subscriptionKey, out var _);
            });
        });
    }

    private ParsedEntityListEventItem Parse(ClientEntityListEventItem item, Type _)
    {
        var value = item.Value;
        return new ParsedEntityListEventItem(item.EntityId, value);
    }

    private ParsedEntityListEventRemoved Parse(ClientEntityListEventItem item)
    {
        return new ParsedEntityListEventRemoved(item.EntityType, item.EntityId);
    }

    public IObservable<Result<ScriptExecutionOutputLineDto[]>> Stream(StreamRequest request)
    {
        // Script execution id, file name and a Guid together form the key, so two viewers of the
        // same file get independent entries.
        var subscriptionKey = $"{request.ScriptExecutionId}-{request.FileName}-{Guid.NewGuid()}";
        var subscription = new StreamClientSubscription(request);
        _subscriptions[subscriptionKey] = subscription;

        return Observable.Create<Result<ScriptExecutionOutputLineDto[]>>(async (observer, _) =>
        {
            var disposable = subscription.Subject.SelectResult(i => i, "Parse stream event").Subscribe(observer);

            if (_connection?.State == HubConnectionState.Connected)
                await subscription.StartAsync(_connection).ConfigureAwait(false);

            return Disposable.Create(() =>
            {
                disposable.Dispose();
                subscription.Dispose();
                _subscriptions.TryRemove(subscriptionKey, out var _);
            });
        });
    }

    /// <summary>
    /// The command is serialized to JSON with the shared options and sent with only its short type
    /// name, without a namespace. Every failure, including a missing result, is rethrown wrapped
    /// with the command's type name, so callers must catch instead of checking a Result.
    /// </summary>
    public async Task<ICommandResultDto> ExecuteAsync(ICommand request)
    {
        try
        {
            // The connection is null only after DisposeAsync.
            if (_connection == null)
                throw new ArgumentNullException(nameof(_connection));

            var dtoType = request.GetType().Name;
            var serializedCommand = JsonSerializer.Serialize(request, request.GetType(), JsonOptionsProvider.Options);

            // The hub method takes "internal" first, then the type name and the JSON. QueryAsync
            // on the hub takes the same values in a different order.
            var envelope =
                await _connection.InvokeAsync<CommandEnvelopeDto>("ExecuteAsync", "internal", dtoType,
                        serializedCommand)
                    .ConfigureAwait(false);

            var result = envelope.Result;

            if (result == null)
                throw new NullReferenceException("ExecuteAsync returned no result for " +
                                                 request.GetType().Name);

            return result;
        }
        catch (Exception e)
        {
            throw new Exception("Failed request " + request.GetType().Name, e);
        }
    }

    /// <summary>
    /// Follows the same steps as ExecuteAsync: JSON serialization, the same hub method and the same
    /// wrapping of failures.
    /// </summary>
    public async Task<ICommandResultDto> ExecuteJsonAsync(ICommand request)
    {
        try
        {
            if (_connection == null)
                throw new ArgumentNullException(nameof(_connection));

            var dtoType = request.GetType().Name;
            var serializedCommand = JsonSerializer.Serialize(request, request.GetType(), JsonOptionsProvider.Options);

            var result =
                (await _connection.InvokeAsync<CommandEnvelopeDto>("ExecuteAsync", "internal", dtoType, serializedCommand)
                    .ConfigureAwait(false)).Result;

            if (result == null)
                throw new NullReferenceException("ExecuteAsync returned no result for " +
                                                 request.GetType().Name);

            return result;
        }
        catch (Exception e)
        {
            throw new Exception("Failed request " + request.GetType().Name, e);
        }
    }

    public async Task<Result<ListResult<TResult>>> QueryListAsync<TResult>(IListQuery<TResult> query)
        where TResult : IServerDto
    {
        return await InternalMessagePackQueryAsync(query).ConfigureAwait(false);
    }

    /// <summary>
    /// Waits for a starting hub, sends the JSON query and turns both server-reported errors and
    /// thrown exceptions into a failed Result.
    /// </summary>
    private async Task<Result<TResult>> InternalMessagePackQueryAsync<TResult>(IQuery<TResult> query)
    {
        try
        {
            if (_connection == null)
                throw new ArgumentNullException(nameof(_connection));

            // After the wait the invoke runs whatever state the hub is in, and any exception it
            // throws is caught below as a failed Result.
            await WaitUntilStartedAsync(_connection).ConfigureAwait(false);
            var dtoType = query.GetType().Name;
            var serializedQuery = JsonSerializer.Serialize(query, query.GetType(), JsonOptionsProvider.Options);

            var result = await _connection
                .InvokeAsync<QueryResultDto>("QueryAsync", dtoType, serializedQuery, "internal")
                .ConfigureAwait(false);
            if (result.HasError)
                return Result.Fail<TResult>(result.ErrorReason.ToClientReason(),
                    "Failed request " + query.GetType().Name);
            // A value of an unexpected type throws InvalidCastException here, which the catch also
            // turns into a failed Result.
            return Result.Ok((TResult)result.Value!);
        }
        catch (Exception e)
        {
            return Result.Fail<TResult>(e, "Failed request " + query.GetType().Name);
        }
    }

    private async Task<Result<TResult>> InternalMessagePackQueryAsync<TResult>(ISingleQuery<TResult> query)
    {
        try
        {
            if (_connection == null)
                throw new ArgumentNullException(nameof(_connection));
            await WaitUntilStartedAsync(_connection).ConfigureAwait(false);
            var dtoType = query.GetType().Name;
            var serializedQuery = JsonSerializer.Serialize(query, query.GetType(), JsonOptionsProvider.Options);

            var result = await _connection
                .InvokeAsync<QueryResultDto>("QueryAsync", dtoType, serializedQuery, "internal")
                .ConfigureAwait(false);
            if (result.HasError)
                return Result.Fail<TResult>(result.ErrorReason.ToClientReason(),
                    "Failed request " + query.GetType().Name);
            return Result.Ok((TResult)result.Value!);
        }
        catch (Exception e)
        {
            return Result.Fail<TResult>(e, "Failed request " + query.GetType().Name);
        }
    }

    /// <summary>
    /// A query asked while the hub is still starting (a page opened by its address asks before the
    /// first connect is through) waits up to ten seconds for the start instead of failing.
    /// </summary>
    private static async Task WaitUntilStartedAsync(HubConnection connection)
    {
        // The loop ends when the hub leaves Disconnected or Connecting. After 100 tries of 100 ms
        // it returns without error.
        for (var i = 0; i < 100 && connection.State is HubConnectionState.Disconnected or HubConnectionState.Connecting; i++)
            await Task.Delay(100).ConfigureAwait(false);
    }

    public async Task<Result<TResult>> QueryAsync<TResult>(IQuery<TResult> query) where TResult : IServerDto
    {
        return await InternalMessagePackQueryAsync(query).ConfigureAwait(false);
    }

    public async Task<Result<TResult>> QueryAsync<TResult>(ISingleQuery<TResult> query)
        where TResult : IServerDto
    {
        return await InternalMessagePackQueryAsync(query).ConfigureAwait(false);
    }

    public async ValueTask DisposeAsync()
    {
        // The timer is disposed before the hub so that no tick can reach TryReconnectAsync while
        // the connection is being torn down. A second call does nothing because the connection
        // field is then null.
        if (_connection != null)
        {
            _reconnector?.Dispose();
            _reconnector = null;
            await _connection.DisposeAsync().ConfigureAwait(false);
            _connection = null;
        }
    }

    private async Task TryReconnectAsync()
    {
        // Connecting, Connected and Reconnecting states skip the tick, so overlapping ticks do not
        // start the hub twice.
        if (_connection!.State == HubConnectionState.Disconnected)
            try
            {
                await TryConnectAsync(_connection).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                await HandleReconnectExceptionAsync(_connection, e).ConfigureAwait(false);
            }
    }

    private async Task TryConnectAsync(HubConnection connection)
    {
        // An outdated client never starts the hub. Each later tick repeats the version check and
        // publishes RestartRequiredOnConnect again.
        var webclientOutDated = await IsWebclientOutdatedAsync().ConfigureAwait(false);
        if (webclientOutDated)
        {
            TellRestartRequired();
            return;
        }

        await connection.StartAsync().ConfigureAwait(false);
        // Subscriptions are started only after StartAsync, because they need a connected hub.
        foreach (var subscription in _subscriptions.Values)
        {
            await subscription.StartAsync(connection).ConfigureAwait(false);
        }

        // The hub is already Connected here, so the wait inside the query returns at once. If the
        // query fails, the host name may be left null.
        var hostNameResult = await QueryAsync(new GetHostName()).ConfigureAwait(false);
        _hostName = hostNameResult.Value?.HostName;
        // Clearing the flag lets the next outage log its warning once more.
        _reconnectErrorLogged = false;
        _isConnected.OnNext(new ServerConnectionResult(ServerConnectionState.Connected, _hostName));
        _logger.LogInformation("Connected to the server");
    }

    private async Task<bool> IsWebclientOutdatedAsync()
    {
        var restUrl = string.IsNullOrWhiteSpace(AppSettings.ServerUrl)
            ? new Uri(_navigationManager.BaseUri, UriKind.Absolute)
            : new Uri(AppSettings.ServerUrl);
        // The version endpoint sits under the same base URL as the hub.
        var versionUrl = restUrl.AppendPathSegment("version", false);

        var webclientVersion =
            typeof(ServerConnection).Assembly.GetName().Version ??
            throw new Exception("Failed getting assembly version for webclient");

        _logger.LogDebug(
            "Checking webclient version {WebClientVersion} against server version from path {Path}",
            webclientVersion, versionUrl);

        try
        {
            var version = await versionUrl.GetJsonAsync<VersionDto>().ConfigureAwait(false);
            var serverVersion = new Version(version.Version);

            if (serverVersion.Equals(new Version("0.0.0.0")))
            {
                return false;
            }

            _logger.LogDebug(
                "Checking server version: {ServerVersion} and webclient version: {WebclientVersion} for equality",
                serverVersion, webclientVersion);

            var normalizedWebvclient = Normalize(webclientVersion);
            var normalizedServer = Normalize(serverVersion);
            if (normalizedWebvclient.CompareTo(normalizedServer) != 0)
            {
                _logger.LogWarning(
                    "Webclient version {WebclientVersion} is outdated compared to server version {ServerVersion}",
                    webclientVersion,
                    serverVersion);
                return true;
            }
        }
        catch (FlurlHttpException e) when (e.InnerException is HttpRequestException exception &&
                                           exception.Message.Like("TypeError: Failed to fetch"))
        {
            // A failed browser fetch, such as an unreachable server, is not treated as a version
            // mismatch. The method returns false, StartAsync then fails, and
            // HandleReconnectExceptionAsync takes over.
            _logger.LogDebug(e,
                "Failed checking server version from {Path} to the client version {WebclientVersion}.", versionUrl,
                webclientVersion);
        }
        catch (Exception e)
        {
            // Other failures, including an unparsable version string, are rethrown wrapped and
            // reach HandleReconnectExceptionAsync through TryReconnectAsync.
            throw new Exception(
                $"Failed checking server version from {versionUrl} to the client version {webclientVersion}", e);
        }

        return false;
    }

    /// <summary>Missing parts count as 0, so 1.2 equals 1.2.0.0.</summary>
    private static Version Normalize(Version version)
        => new(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));

    private async Task HandleReconnectExceptionAsync(HubConnection connection, Exception e)
    {
        // Publishes Disconnected on every failed attempt, even when the warning below is not
        // logged again.
        _isConnected.OnNext(new ServerConnectionResult(ServerConnectionState.Disconnected));
        if (!_reconnectErrorLogged)
        {
            _reconnectErrorLogged = true;
            _logger.LogWarning("Error reconnecting to the server: {Message}. Retrying in background.",
                e.Message);
        }

        // A start that failed partway can leave the hub in a non-Disconnected state. Stopping it
        // makes the next tick's Disconnected check pass so the retry can happen.
        if (connection.State != HubConnectionState.Disconnected)
            await connection.StopAsync().ConfigureAwait(false);

        // A 503 response from the server is reported as needing a restart rather than as a plain
        // disconnect.
        if (e is HttpRequestException { StatusCode: HttpStatusCode.ServiceUnavailable })
        {
            TellRestartRequired();
        }
    }

    private void TellRestartRequired()
    {
        // Consumers observing IsConnected receive this state in place of Connected until a later
        // attempt succeeds.
        _isConnected.OnNext(new ServerConnectionResult(ServerConnectionState.RestartRequiredOnConnect));
    }
}
