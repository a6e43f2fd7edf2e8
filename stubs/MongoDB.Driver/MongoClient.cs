// Stand-in for the MongoDB driver and server (no server can be had): clients reach an in-process
// server per address, whose databases hold collections of BSON documents kept in files: the data
// folder is $MONGODB_DB, else "data/mongodb" beside the program, with a folder per server address and
// database and a file per collection, so a restart finds every collection as it was.
using System.Collections.Concurrent;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace MongoDB.Driver
{
    public interface IMongoClient
    {
        IMongoDatabase GetDatabase(string name);
        IClientSessionHandle StartSession();
    }

    public interface IClientSessionHandle : IDisposable
    {
        IMongoClient Client { get; }
    }

    public interface IMongoDatabase
    {
        string Name { get; }
        IMongoCollection<TDocument> GetCollection<TDocument>(string name);
        Task DropCollectionAsync(string name, CancellationToken cancellationToken = default);
        TResult RunCommand<TResult>(BsonDocument command, CancellationToken cancellationToken = default);
    }

    public class MongoClientSettings
    {
        public string Server { get; set; } = "localhost:27017";
        public int MaxConnectionPoolSize { get; set; } = 100;

        /// <summary>Takes the server address from "mongodb://[user:password@]host[:port]".</summary>
        public static MongoClientSettings FromConnectionString(string connectionString)
        {
            // Only host and port are read here, so credentials and options in the string are
            // ignored, and the mongodb+srv scheme is refused, though the driver accepts it.
            var uri = new Uri(connectionString);
            if (uri.Scheme != "mongodb") throw new MongoConfigurationException($"The connection string '{connectionString}' is not valid.");
            return new MongoClientSettings { Server = $"{uri.Host}:{(uri.Port > 0 ? uri.Port : 27017)}" };
        }
    }

    public class MongoClient : IMongoClient
    {
        private static readonly ConcurrentDictionary<string, LocalServer> Servers = new();
        private readonly LocalServer _server;

        public MongoClient() : this(new MongoClientSettings())
        {
        }

        public MongoClient(string connectionString) : this(MongoClientSettings.FromConnectionString(connectionString))
        {
        }

        public MongoClient(MongoClientSettings settings)
        {
            Settings = settings;
            _server = Servers.GetOrAdd(settings.Server.ToLowerInvariant(), key => new LocalServer(key));
        }

        public MongoClientSettings Settings { get; }

        public IMongoDatabase GetDatabase(string name) => _server.Databases.GetOrAdd(name, _ => new LocalDatabase(name, _server));

        public IClientSessionHandle StartSession() => new ClientSession(this);

        private sealed class ClientSession : IClientSessionHandle
        {
            public ClientSession(IMongoClient client) => Client = client;
            public IMongoClient Client { get; }

            /// <summary>
            /// Disposing a session does nothing here, and the session holds no transaction or
            /// causal-consistency state, unlike the driver's sessions.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }

    internal sealed class LocalServer
    {
        public LocalServer(string key)
        {
            var root = Environment.GetEnvironmentVariable("MONGODB_DB");
            if (string.IsNullOrWhiteSpace(root))
                root = Path.Combine(AppContext.BaseDirectory, "data", "mongodb");
            Folder = Path.Combine(root, key.Replace(':', '_'));
        }

        public string Folder { get; }
        public ConcurrentDictionary<string, LocalDatabase> Databases { get; } = new();
        /// <summary>
        /// Users are kept only in memory, so unlike a server's they are gone after a restart while
        /// the collections remain, and nothing checks credentials against them.
        /// </summary>
        public ConcurrentDictionary<string, BsonDocument> Users { get; } = new();
    }

    internal sealed class LocalDatabase : IMongoDatabase
    {
        private readonly LocalServer _server;
        private readonly Dictionary<string, DocumentStore> _collections = new();

        public LocalDatabase(string name, LocalServer server)
        {
            Name = name;
            _server = server;
        }

        public string Name { get; }

        public IMongoCollection<TDocument> GetCollection<TDocument>(string name) =>
            new MongoCollection<TDocument>(this, name);

        private string FileOf(string name) =>
            Path.Combine(_server.Folder, Uri.EscapeDataString(Name), Uri.EscapeDataString(name) + ".bson");

        /// <summary>A collection is read from its file with its first use, or springs into being then, as on a server.</summary>
        internal DocumentStore Store(string name)
        {
            lock (_collections)
            {
                if (!_collections.TryGetValue(name, out var store))
                    _collections.Add(name, store = new DocumentStore($"{Name}.{name}", FileOf(name)));
                return store;
            }
        }

        public Task DropCollectionAsync(string name, CancellationToken cancellationToken = default)
        {
            lock (_collections)
            {
                if (_collections.Remove(name, out var store)) store.Drop();
                else File.Delete(FileOf(name));
            }

            return Task.CompletedTask;
        }

        /// <summary>Of the server's commands, user creation is the one the callers run.</summary>
        public TResult RunCommand<TResult>(BsonDocument command, CancellationToken cancellationToken = default)
        {
            // Every command other than createUser fails here, though a server runs it.
            var name = command.ElementCount > 0 ? command.GetElement(0).Name : "";
            if (name != "createUser")
                throw new MongoCommandException($"Command {name} failed: no such command: '{name}'.", command);

            var user = command["createUser"].AsString;
            if (!_server.Users.TryAdd($"{user}@{Name}", command))
                throw new MongoCommandException($"Command createUser failed: User \"{user}@{Name}\" already exists.", command);
            return BsonSerializer.Deserialize<TResult>(new BsonDocument("ok", 1));
        }
    }

    public class MongoException : Exception
    {
        public MongoException(string message) : base(message)
        {
        }
    }

    public class MongoConfigurationException : MongoException
    {
        public MongoConfigurationException(string message) : base(message)
        {
        }
    }

    public class MongoCommandException : MongoException
    {
        public MongoCommandException(string message, BsonDocument command) : base(message)
        {
            Command = command;
        }

        public BsonDocument Command { get; }
    }

    /// <summary>A write refused by the server, such as a duplicate key in a unique index.</summary>
    public class MongoWriteException : MongoException
    {
        public MongoWriteException(string message) : base(message)
        {
        }
    }
}
