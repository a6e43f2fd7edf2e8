// Stand-in for EventStore.ClientAPI (the EventStore client package, which cannot be had): the value
// types, enums and settings that the SollaRix server uses, written from its calls.
using System.Net;

namespace EventStore.ClientAPI
{
    public static class ExpectedVersion
    {
        public const long Any = -2;
        public const long NoStream = -1;
        public const long StreamExists = -4;
    }

    public static class StreamPosition
    {
        public const long Start = 0;
        public const long End = -1;
    }

    public enum SliceReadStatus
    {
        Success,
        StreamNotFound,
        StreamDeleted
    }

    public enum EventReadStatus
    {
        Success,
        NotFound,
        NoStream,
        StreamDeleted
    }

    public enum SubscriptionDropReason
    {
        UserInitiated,
        NotAuthenticated,
        AccessDenied,
        SubscribingError,
        ServerError,
        ConnectionClosed,
        CatchUpError,
        ProcessingQueueOverflow,
        EventHandlerException,
        MaxSubscribersReached,
        PersistentSubscriptionDeleted,
        Unknown,
        NotFound
    }

    /// <summary>An event to append: its id, type name and payload.</summary>
    public sealed class EventData
    {
        public readonly Guid EventId;
        public readonly string Type;
        public readonly bool IsJson;
        public readonly byte[] Data;
        public readonly byte[] Metadata;

        public EventData(Guid eventId, string type, bool isJson, byte[] data, byte[]? metadata)
        {
            EventId = eventId;
            Type = type;
            IsJson = isJson;
            Data = data ?? Array.Empty<byte>();
            Metadata = metadata ?? Array.Empty<byte>();
        }
    }

    /// <summary>An event as stored in a stream.</summary>
    public sealed class RecordedEvent
    {
        public readonly string EventStreamId;
        public readonly Guid EventId;
        public readonly long EventNumber;
        public readonly string EventType;
        public readonly byte[] Data;
        public readonly byte[] Metadata;
        public readonly bool IsJson;
        public readonly DateTime Created;

        internal RecordedEvent(string streamId, Guid eventId, long eventNumber, string eventType, byte[] data,
            byte[] metadata, bool isJson, DateTime created)
        {
            EventStreamId = streamId;
            EventId = eventId;
            EventNumber = eventNumber;
            EventType = eventType;
            Data = data;
            Metadata = metadata;
            IsJson = isJson;
            Created = created;
        }
    }

    /// <summary>
    /// An event read from a stream. When it was read through a link (a "$&gt;" event, as in the
    /// "$ce-" streams) with link resolution on, Event is the linked event and Link the link itself;
    /// the Original* members always describe the event in the stream that was read.
    /// </summary>
    public readonly struct ResolvedEvent
    {
        public readonly RecordedEvent? Event;
        public readonly RecordedEvent? Link;
        public readonly Position? OriginalPosition;

        internal ResolvedEvent(RecordedEvent? @event, RecordedEvent? link, Position? position)
        {
            Event = @event;
            Link = link;
            OriginalPosition = position;
        }

        public RecordedEvent? OriginalEvent => Link ?? Event;
        public string OriginalStreamId => OriginalEvent!.EventStreamId;
        public long OriginalEventNumber => OriginalEvent!.EventNumber;
    }

    /// <summary>A position in the store's global log.</summary>
    public readonly struct Position
    {
        public readonly long CommitPosition;
        public readonly long PreparePosition;

        public Position(long commitPosition, long preparePosition)
        {
            CommitPosition = commitPosition;
            PreparePosition = preparePosition;
        }

        public override string ToString() => $"{CommitPosition}/{PreparePosition}";
    }

    public readonly struct WriteResult
    {
        public readonly long NextExpectedVersion;
        public readonly Position LogPosition;

        public WriteResult(long nextExpectedVersion, Position logPosition)
        {
            NextExpectedVersion = nextExpectedVersion;
            LogPosition = logPosition;
        }
    }

    public readonly struct DeleteResult
    {
        public readonly Position LogPosition;

        public DeleteResult(Position logPosition)
        {
            LogPosition = logPosition;
        }

        public override string ToString() => $"LogPosition: {LogPosition}";
    }

    public sealed class StreamEventsSlice
    {
        public readonly SliceReadStatus Status;
        public readonly string Stream;
        public readonly long FromEventNumber;
        public readonly ReadDirection ReadDirection;
        public readonly ResolvedEvent[] Events;
        public readonly long NextEventNumber;
        public readonly long LastEventNumber;
        public readonly bool IsEndOfStream;

        internal StreamEventsSlice(SliceReadStatus status, string stream, long fromEventNumber, ReadDirection direction,
            ResolvedEvent[] events, long nextEventNumber, long lastEventNumber, bool isEndOfStream)
        {
            Status = status;
            Stream = stream;
            FromEventNumber = fromEventNumber;
            ReadDirection = direction;
            Events = events;
            NextEventNumber = nextEventNumber;
            LastEventNumber = lastEventNumber;
            IsEndOfStream = isEndOfStream;
        }
    }

    public enum ReadDirection
    {
        Forward,
        Backward
    }

    public sealed class EventReadResult
    {
        public readonly EventReadStatus Status;
        public readonly string Stream;
        public readonly long EventNumber;
        public readonly ResolvedEvent? Event;

        internal EventReadResult(EventReadStatus status, string stream, long eventNumber, ResolvedEvent? @event)
        {
            Status = status;
            Stream = stream;
            EventNumber = eventNumber;
            Event = @event;
        }
    }

    /// <summary>
    /// The metadata of a stream: $maxCount keeps only the newest events readable, $tb (truncate
    /// before) hides the events below a number, as a soft delete sets it.
    /// </summary>
    public sealed class StreamMetadata
    {
        public long? MaxCount { get; }
        public long? TruncateBefore { get; }

        internal StreamMetadata(long? maxCount, long? truncateBefore)
        {
            MaxCount = maxCount;
            TruncateBefore = truncateBefore;
        }

        public static StreamMetadataBuilder Build() => new();

        public StreamMetadataBuilder Copy() => new StreamMetadataBuilder().SetMaxCount(MaxCount).SetTruncateBefore(TruncateBefore);
    }

    public sealed class StreamMetadataBuilder
    {
        private long? _maxCount;
        private long? _truncateBefore;

        public StreamMetadataBuilder SetMaxCount(long maxCount) => SetMaxCount((long?)maxCount);

        internal StreamMetadataBuilder SetMaxCount(long? maxCount)
        {
            if (maxCount <= 0) throw new ArgumentOutOfRangeException(nameof(maxCount), "MaxCount should be positive.");
            _maxCount = maxCount;
            return this;
        }

        /// <summary>
        /// This is internal here, so callers outside this assembly cannot set truncate-before,
        /// whereas the client's builder exposes it publicly.
        /// </summary>
        internal StreamMetadataBuilder SetTruncateBefore(long? truncateBefore)
        {
            _truncateBefore = truncateBefore;
            return this;
        }

        public StreamMetadata Build() => new(_maxCount, _truncateBefore);

        public static implicit operator StreamMetadata(StreamMetadataBuilder builder) => builder.Build();
    }

    public sealed class StreamMetadataResult
    {
        public readonly string Stream;
        public readonly bool IsStreamDeleted;
        public readonly long MetastreamVersion;
        public readonly StreamMetadata StreamMetadata;

        internal StreamMetadataResult(string stream, bool isStreamDeleted, long metastreamVersion, StreamMetadata streamMetadata)
        {
            Stream = stream;
            IsStreamDeleted = isStreamDeleted;
            MetastreamVersion = metastreamVersion;
            StreamMetadata = streamMetadata;
        }
    }

    public sealed class CatchUpSubscriptionSettings
    {
        public readonly int MaxLiveQueueSize;
        public readonly int ReadBatchSize;
        public readonly bool VerboseLogging;
        public readonly bool ResolveLinkTos;
        public readonly string SubscriptionName;

        public CatchUpSubscriptionSettings(int maxLiveQueueSize, int readBatchSize, bool verboseLogging,
            bool resolveLinkTos, string subscriptionName = "")
        {
            if (readBatchSize <= 0) throw new ArgumentOutOfRangeException(nameof(readBatchSize));
            if (maxLiveQueueSize <= 0) throw new ArgumentOutOfRangeException(nameof(maxLiveQueueSize));
            MaxLiveQueueSize = maxLiveQueueSize;
            ReadBatchSize = readBatchSize;
            VerboseLogging = verboseLogging;
            ResolveLinkTos = resolveLinkTos;
            SubscriptionName = subscriptionName;
        }
    }

    /// <summary>
    /// Connection settings. The in-process store has no network, so reconnecting, retrying and the
    /// heartbeat are kept only as values.
    /// </summary>
    public sealed class ConnectionSettings
    {
        /// <summary>
        /// These are plain flags in this stub, whereas the client records keep-reconnecting and
        /// keep-retrying as MaxReconnections and MaxRetries set to -1.
        /// </summary>
        public bool KeepReconnecting { get; internal set; }
        public bool KeepRetrying { get; internal set; }
        public TimeSpan ConnectionTimeout { get; internal set; } = TimeSpan.FromSeconds(1);
        public TimeSpan HeartbeatTimeout { get; internal set; } = TimeSpan.FromMilliseconds(1500);
        public TimeSpan HeartbeatInterval { get; internal set; } = TimeSpan.FromMilliseconds(750);

        public static ConnectionSettingsBuilder Create() => new();
    }

    public sealed class ConnectionSettingsBuilder
    {
        private readonly ConnectionSettings _settings = new();

        public ConnectionSettingsBuilder KeepReconnecting()
        {
            _settings.KeepReconnecting = true;
            return this;
        }

        public ConnectionSettingsBuilder KeepRetrying()
        {
            _settings.KeepRetrying = true;
            return this;
        }

        public ConnectionSettingsBuilder WithConnectionTimeoutOf(TimeSpan timeout)
        {
            _settings.ConnectionTimeout = timeout;
            return this;
        }

        public ConnectionSettingsBuilder SetHeartbeatTimeout(TimeSpan timeout)
        {
            _settings.HeartbeatTimeout = timeout;
            return this;
        }

        public ConnectionSettingsBuilder SetHeartbeatInterval(TimeSpan interval)
        {
            _settings.HeartbeatInterval = interval;
            return this;
        }

        /// <summary>
        /// Build returns this same settings object every time, so setter calls made after Build
        /// also change settings already built; the client's builder creates a new
        /// ConnectionSettings on each Build.
        /// </summary>
        public ConnectionSettings Build() => _settings;

        public static implicit operator ConnectionSettings(ConnectionSettingsBuilder builder) => builder.Build();
    }

    /// <summary>The client's log sink (the projections manager writes to it).</summary>
    public interface ILogger
    {
        void Error(string format, params object[] args);
        void Error(Exception ex, string format, params object[] args);
        void Info(string format, params object[] args);
        void Info(Exception ex, string format, params object[] args);
        void Debug(string format, params object[] args);
        void Debug(Exception ex, string format, params object[] args);
    }

    public class ClientConnectionEventArgs : EventArgs
    {
        public IEventStoreConnection Connection { get; }
        public EndPoint RemoteEndPoint { get; }

        public ClientConnectionEventArgs(IEventStoreConnection connection, EndPoint remoteEndPoint)
        {
            Connection = connection;
            RemoteEndPoint = remoteEndPoint;
        }
    }

    public class ClientClosedEventArgs : EventArgs
    {
        public IEventStoreConnection Connection { get; }
        public string Reason { get; }

        public ClientClosedEventArgs(IEventStoreConnection connection, string reason)
        {
            Connection = connection;
            Reason = reason;
        }
    }

    public class ClientErrorEventArgs : EventArgs
    {
        public IEventStoreConnection Connection { get; }
        public Exception Exception { get; }

        public ClientErrorEventArgs(IEventStoreConnection connection, Exception exception)
        {
            Connection = connection;
            Exception = exception;
        }
    }

    public class ClientReconnectingEventArgs : EventArgs
    {
        public IEventStoreConnection Connection { get; }

        public ClientReconnectingEventArgs(IEventStoreConnection connection)
        {
            Connection = connection;
        }
    }
}

namespace EventStore.ClientAPI.SystemData
{
    public class UserCredentials
    {
        public readonly string Username;
        public readonly string Password;

        public UserCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }
    }
}

namespace EventStore.ClientAPI.Exceptions
{
    public class WrongExpectedVersionException : Exception
    {
        public long? ExpectedVersion { get; }
        public long? ActualVersion { get; }

        public WrongExpectedVersionException(string message, long? expectedVersion, long? actualVersion)
            : base(message)
        {
            ExpectedVersion = expectedVersion;
            ActualVersion = actualVersion;
        }
    }
}
