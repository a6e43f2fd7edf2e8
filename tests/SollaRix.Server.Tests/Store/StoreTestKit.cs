using System.Collections;
using EventStore.ClientAPI;
using EventStore.ClientAPI.Projections;
using EventStore.ClientAPI.SystemData;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using Polly;
using Polly.Registry;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Readmodel.Subscriptions.AggregateSubscriptions;

namespace SollaRix.Server.Tests.Store;

/// <summary>
/// An event store of its own for each test (a loopback address names it, its events lie in the
/// test's data folder) and the pieces the server's container modules hand to the store classes.
/// </summary>
public sealed class StoreTestKit : IDisposable
{
    private static readonly object BsonSetup = new();
    private static bool _bsonReady;
    private readonly List<IEventStoreConnection> _connections = new();

    public StoreTestKit()
    {
        var address = $"127.{Random.Shared.Next(1, 255)}.{Random.Shared.Next(1, 255)}.{Random.Shared.Next(1, 255)}";
        Server = address;
        Folder = Path.Combine(Environment.GetEnvironmentVariable("EVENTSTORE_DB") ?? Path.Combine(AppContext.BaseDirectory, "data", "eventstore"), address);
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);

        // The same event type map as EventstoreModule builds: full type name to type.
        TypeResolver = typeof(StoreTestKit).Assembly.GetTypes()
            .Where(type => type.GetInterfaces().Contains(typeof(IEvent)))
            .ToDictionary(type => type.FullName!, type => type);
    }

    public string Server { get; }
    private string Folder { get; }
    public IDictionary<string, Type> TypeResolver { get; }
    public UserCredentials Credentials { get; } = new("admin", "changeit");

    public static ILogger<T> Log<T>() => NullLogger<T>.Instance;

    /// <summary>A connection as EventstoreModule makes it: created, connected, $by_category on.</summary>
    public async Task<IEventStoreConnection> ConnectAsync()
    {
        var connection = EventStoreConnection.Create(ConnectionSettings.Create().KeepReconnecting().KeepRetrying().Build(),
            new Uri($"tcp://admin:changeit@{Server}:1113"), "AggregateEventStore");
        await connection.ConnectAsync();
        _connections.Add(connection);
        await Projections().EnableAsync("$by_category", Credentials);
        return connection;
    }

    public ProjectionsManager Projections() =>
        new(new SilentEventStoreLog(), new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Server), 2113), TimeSpan.FromSeconds(10));

    /// <summary>A database of its own on the MongoDB stand-in.</summary>
    public static IMongoDatabase NewReadModelDatabase()
    {
        UseMongoDbModuleSerialization();
        return new MongoClient("mongodb://admin:changeit@localhost:27017").GetDatabase($"test-{Guid.NewGuid():N}");
    }

    public static IMediator Mediator() => new Mediator(new ServiceCollection().BuildServiceProvider());

    public static IPolicyRegistry<CommandPolicyEnum> Policies() =>
        new PolicyRegistryByEnum { [CommandPolicyEnum.RetryTransient] = Policy.Handle<Exception>().RetryAsync(2) };

    public CatchupSubscriptionHandler CatchupSubscription(IEventStoreConnection connection) =>
        new(Log<CatchupSubscriptionHandler>(), connection, TypeResolver, Policies(),
            new EventstoreProjectionSynchronizer(Log<EventstoreProjectionSynchronizer>(), Projections()), Credentials, Mediator());

    /// <summary>The global BSON settings that MongoDbModule makes before the first class map.</summary>
    private static void UseMongoDbModuleSerialization()
    {
        lock (BsonSetup)
        {
            if (_bsonReady) return;
            BsonSerializer.TryRegisterSerializer(typeof(Guid), new GuidSerializer(BsonType.String));
            BsonSerializer.TryRegisterSerializer(typeof(TimeSpan), new TimeSpanSerializer(BsonType.Int64));
            // MongoDB.Bson 2.19 and later serialize values of interface or object type only for allowed types.
            BsonSerializer.TryRegisterSerializer(typeof(object),
                new ObjectSerializer(type => ObjectSerializer.DefaultAllowedTypes(type) || type.FullName!.StartsWith("SollaRix")));
            if (!BsonClassMap.IsClassMapRegistered(typeof(ResponseBase)))
                BsonClassMap.RegisterClassMap<ResponseBase>(map =>
                {
                    map.AutoMap();
                    map.MapIdProperty(item => item.ResponseId);
                });
            if (!BsonClassMap.IsClassMapRegistered(typeof(DoubleSeriesDataValue)))
                BsonClassMap.RegisterClassMap<DoubleSeriesDataValue>(map => map.AutoMap());
            _bsonReady = true;
        }
    }

    /// <summary>Ends the connections, as a stopping server does.</summary>
    public void Restart()
    {
        foreach (var connection in _connections) connection.Close();
        _connections.Clear();
    }

    public void Dispose()
    {
        Restart();
        try
        {
            Directory.Delete(Folder, true);
        }
        catch (IOException)
        {
        }
    }

    public static async Task WaitUntilAsync(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(15);
        while (!condition())
        {
            if (DateTime.UtcNow > until) throw new TimeoutException("The condition did not come true in time.");
            await Task.Delay(20);
        }
    }

    private sealed class SilentEventStoreLog : EventStore.ClientAPI.ILogger
    {
        public void Error(string format, params object[] args) { }
        public void Error(Exception ex, string format, params object[] args) { }
        public void Info(string format, params object[] args) { }
        public void Info(Exception ex, string format, params object[] args) { }
        public void Debug(string format, params object[] args) { }
        public void Debug(Exception ex, string format, params object[] args) { }
    }

    private sealed class PolicyRegistryByEnum : IPolicyRegistry<CommandPolicyEnum>
    {
        private readonly Dictionary<CommandPolicyEnum, IsPolicy> _policies = new();

        public IsPolicy this[CommandPolicyEnum key]
        {
            get => _policies[key];
            set => _policies[key] = value;
        }

        public int Count => _policies.Count;
        public TPolicy Get<TPolicy>(CommandPolicyEnum key) where TPolicy : IsPolicy => (TPolicy)_policies[key];
        public bool TryGet<TPolicy>(CommandPolicyEnum key, out TPolicy policy) where TPolicy : IsPolicy
        {
            var found = _policies.TryGetValue(key, out var value) && value is TPolicy;
            policy = found ? (TPolicy)value! : default!;
            return found;
        }

        public bool ContainsKey(CommandPolicyEnum key) => _policies.ContainsKey(key);
        public void Add<TPolicy>(CommandPolicyEnum key, TPolicy policy) where TPolicy : IsPolicy => _policies.Add(key, policy);
        public bool Remove(CommandPolicyEnum key) => _policies.Remove(key);
        public void Clear() => _policies.Clear();
        public IEnumerator<KeyValuePair<CommandPolicyEnum, IsPolicy>> GetEnumerator() => _policies.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

/// <summary>A small aggregate in the shape of the server's own: state in its snapshot.</summary>
public class StoreTestAggregate : AggregateBase
{
    public StoreTestAggregate(IList<IAggregateEvent> events, ILogger logger) : base(logger)
    {
        Snapshot = CreateSnapshot<StoreTestSnapshot>();
        RegisterProcessor<RenameStoreTest>(command => AddEvent(new StoreTestRenamed { Name = command.Name }));
        RegisterHydrator<StoreTestRenamed>(@event => ((StoreTestSnapshot)Snapshot).Name = @event.Name);
        HydrateWith(events);
    }

    public override ISnapshot Snapshot { get; protected set; }
    public string Name => ((StoreTestSnapshot)Snapshot).Name;

    public static RenameStoreTest Rename(Guid id, long versionNumber, string name) =>
        new() { AggregateId = id, VersionNumber = versionNumber, Name = name, IsValidated = true };
}

public class RenameStoreTest : CommandBase
{
    public string Name { get; set; } = "";
}

public class StoreTestRenamed : EventBase
{
    public string Name { get; set; } = "";
}

public class StoreTestSnapshot : SnapshotBase
{
    public override bool AllowSnapshots => true;
    public override int NumberOfEventsBeforeSnapshot => 2;
    public string Name { get; set; } = "";
}

public class StoreTestReadModel : ResponseBase
{
    public StoreTestReadModel() : base(Guid.Empty, 0)
    {
    }

    public StoreTestReadModel(Guid id, long versionNumber, string name) : base(id, versionNumber)
    {
        Name = name;
    }

    public string Name { get; set; } = "";
    public StoreTestSeverity Severity { get; set; }
}

[Flags]
public enum StoreTestSeverity
{
    Information = 1,
    Warning = 2,
    Error = 4
}

/// <summary>A read model builder in the shape of the server's catch-up builders.</summary>
public class StoreTestListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelWriter<StoreTestReadModel> _writer;

    public StoreTestListReadModelBuilder(IReadModelWriter<StoreTestReadModel> writer, ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<StoreTestListReadModelBuilder> position, IMediator mediator, ProjectionSettings settings)
        : base(subscription, NullLogger<StoreTestListReadModelBuilder>.Instance, mediator)
    {
        _writer = writer;
        Register(position, settings);
        subscription.RegisterEventHandler<StoreTestRenamed>(@event =>
            _writer.UpsertAsync(new StoreTestReadModel(@event.AggregateId, @event.VersionNumber, @event.Name)));
    }
}
