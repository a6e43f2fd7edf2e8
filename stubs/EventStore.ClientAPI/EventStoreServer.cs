// Stand-in for the EventStore server (which cannot be had): an in-process store behind the client
// members. Streams with versions, stream metadata ($maxCount, $tb), the "$by_category" projection
// that fills the "$ce-<category>" streams with links, and continuous projections of the one form the
// SollaRix server creates. Every event, link and metadata change is appended to events.jsonl and the
// projections to projections.json in the store's data folder, so a restart reads them back.
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using EventStore.ClientAPI.Exceptions;

namespace EventStore.ClientAPI
{
    internal sealed class StoredRecord
    {
        public long Position { get; set; }
        public string Stream { get; set; } = "";
        public long Number { get; set; }
        public Guid Id { get; set; }
        public string Type { get; set; } = "";
        public bool IsJson { get; set; }
        public byte[] Data { get; set; } = Array.Empty<byte>();
        public byte[] Metadata { get; set; } = Array.Empty<byte>();
        public DateTime Created { get; set; }

        public RecordedEvent ToRecorded() => new(Stream, Id, Number, Type, Data, Metadata, IsJson, Created);
    }

    internal sealed class ProjectionState
    {
        public string Name { get; set; } = "";
        public string? Query { get; set; }
        public bool Enabled { get; set; }
        public long Checkpoint { get; set; } = -1;
    }

    internal sealed class StreamListener
    {
        public StreamListener(string stream, bool resolveLinkTos, Action<ResolvedEvent> onEvent)
        {
            Stream = stream;
            ResolveLinkTos = resolveLinkTos;
            OnEvent = onEvent;
        }

        public string Stream { get; }
        public bool ResolveLinkTos { get; }
        public Action<ResolvedEvent> OnEvent { get; }
    }

    internal sealed class EventStoreServer
    {
        internal const string LinkEventType = "$>";
        internal const string MetadataEventType = "$metadata";
        internal const string ByCategory = "$by_category";

        // The standard system projections; only $by_category has its work done here.
        private static readonly string[] SystemProjections =
            { ByCategory, "$by_correlation_id", "$by_event_type", "$stream_by_category", "$streams" };

        private static readonly Regex LinkQuery = new(
            @"^\s*fromStreams\(\s*\[(?<sources>[^\]]*)\]\s*\)\s*\.when\(\s*\{\s*\$any\s*:\s*function\s*\(\s*\w+\s*,\s*(?<e>\w+)\s*\)\s*\{\s*linkTo\(\s*""(?<target>[^""]+)""\s*,\s*\k<e>\s*\)\s*;?\s*\}\s*\}\s*\)\s*;?\s*$",
            RegexOptions.Singleline);

        private static readonly Dictionary<string, (EventStoreServer Server, int Users)> Running = new();

        private readonly object _gate = new();
        private readonly string _folder;
        private readonly List<StoredRecord> _log = new();
        private readonly Dictionary<string, List<StoredRecord>> _streams = new();
        private readonly List<ProjectionState> _projections = new();
        private readonly List<StreamListener> _listeners = new();
        private StreamWriter? _writer;

        private EventStoreServer(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// The data folder: $EVENTSTORE_DB, else "data/eventstore" beside the program, with one
        /// folder per server address.
        /// </summary>
        internal static string DataFolder(string serverKey)
        {
            var root = Environment.GetEnvironmentVariable("EVENTSTORE_DB");
            if (string.IsNullOrWhiteSpace(root))
                root = Path.Combine(AppContext.BaseDirectory, "data", "eventstore");
            return Path.Combine(root, serverKey.Replace(':', '_'));
        }

        /// <summary>A server is known by its IPv4 address, whichever port the caller names.</summary>
        internal static string KeyOf(string host)
        {
            if (IPAddress.TryParse(host, out var ip)) return ip.ToString();
            try
            {
                var address = Dns.GetHostEntry(host).AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
                if (address != null) return address.ToString();
            }
            catch (SocketException)
            {
            }

            return host.ToLowerInvariant();
        }

        /// <summary>
        /// Starts the server for the key, or joins it when it runs already; the last one to leave
        /// stops it, and the next start reads its files again.
        /// </summary>
        internal static EventStoreServer Acquire(string key)
        {
            lock (Running)
            {
                if (Running.TryGetValue(key, out var running))
                {
                    Running[key] = (running.Server, running.Users + 1);
                    return running.Server;
                }

                var server = new EventStoreServer(DataFolder(key));
                server.Load();
                Running[key] = (server, 1);
                return server;
            }
        }

        internal static void Release(string key)
        {
            lock (Running)
            {
                if (!Running.TryGetValue(key, out var running)) return;
                if (running.Users > 1)
                {
                    Running[key] = (running.Server, running.Users - 1);
                    return;
                }

                Running.Remove(key);
                lock (running.Server._gate)
                {
                    running.Server._writer?.Dispose();
                    running.Server._writer = null;
                }
            }
        }

        #region files

        private string EventsFile => Path.Combine(_folder, "events.jsonl");
        private string ProjectionsFile => Path.Combine(_folder, "projections.json");

        private void Load()
        {
            Directory.CreateDirectory(_folder);
            if (File.Exists(EventsFile))
            {
                foreach (var line in File.ReadLines(EventsFile))
                {
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    StoredRecord record;
                    try
                    {
                        record = JsonSerializer.Deserialize<StoredRecord>(line)!;
                    }
                    catch (JsonException)
                    {
                        // A line cut short by a crash during its write ends the log.
                        break;
                    }

                    record.Position = _log.Count;
                    _log.Add(record);
                    StreamOf(record.Stream, true)!.Add(record);
                }
            }

            if (File.Exists(ProjectionsFile))
                _projections.AddRange(JsonSerializer.Deserialize<List<ProjectionState>>(File.ReadAllText(ProjectionsFile))!);

            foreach (var name in SystemProjections.Where(name => _projections.All(p => p.Name != name)))
                _projections.Add(new ProjectionState { Name = name });

            _writer = new StreamWriter(new FileStream(EventsFile, FileMode.Append, FileAccess.Write, FileShare.Read),
                new UTF8Encoding(false));
        }

        private void SaveProjections()
        {
            var temp = ProjectionsFile + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_projections));
            File.Move(temp, ProjectionsFile, true);
        }

        #endregion

        #region streams

        private List<StoredRecord>? StreamOf(string stream, bool create = false)
        {
            if (_streams.TryGetValue(stream, out var events)) return events;
            if (!create) return null;
            events = new List<StoredRecord>();
            _streams.Add(stream, events);
            return events;
        }

        private static long LastNumber(List<StoredRecord>? events) => events is { Count: > 0 } ? events[^1].Number : -1;

        private StreamMetadata MetadataOf(string stream)
        {
            var meta = StreamOf("$$" + stream);
            return meta is { Count: > 0 } ? ParseMetadata(meta[^1].Data) : new StreamMetadata(null, null);
        }

        /// <summary>The lowest event number that reads still show.</summary>
        private long FirstReadable(string stream, long last)
        {
            var metadata = MetadataOf(stream);
            long first = 0;
            if (metadata.TruncateBefore.HasValue) first = Math.Max(first, metadata.TruncateBefore.Value);
            if (metadata.MaxCount.HasValue) first = Math.Max(first, last - metadata.MaxCount.Value + 1);
            return first;
        }

        private static StreamMetadata ParseMetadata(byte[] data)
        {
            using var json = JsonDocument.Parse(data);
            long? Get(string name) => json.RootElement.TryGetProperty(name, out var value) ? value.GetInt64() : null;
            return new StreamMetadata(Get("$maxCount"), Get("$tb"));
        }

        /// <summary>
        /// Only $maxCount and $tb are kept: any other metadata value, such as $maxAge, $acl or a
        /// custom property, is dropped when the metadata is written. The EventStore server stores
        /// the metadata JSON as given.
        /// </summary>
        private static byte[] MetadataBytes(StreamMetadata metadata)
        {
            var values = new Dictionary<string, long>();
            if (metadata.MaxCount.HasValue) values["$maxCount"] = metadata.MaxCount.Value;
            if (metadata.TruncateBefore.HasValue) values["$tb"] = metadata.TruncateBefore.Value;
            return JsonSerializer.SerializeToUtf8Bytes(values);
        }

        private void CheckExpectedVersion(string stream, long expectedVersion)
        {
            var events = StreamOf(stream);
            var last = LastNumber(events);
            var exists = last >= 0 && FirstReadable(stream, last) <= last;
            var matches = expectedVersion switch
            {
                ExpectedVersion.Any => true,
                ExpectedVersion.NoStream => !exists,
                ExpectedVersion.StreamExists => exists,
                _ => expectedVersion == last
            };
            if (!matches)
                throw new WrongExpectedVersionException(
                    $"Append failed due to WrongExpectedVersion. Stream: {stream}, Expected version: {expectedVersion}, Current version: {last}",
                    expectedVersion, last);
        }

        private StoredRecord Append(string stream, Guid id, string type, bool isJson, byte[] data, byte[] metadata)
        {
            var events = StreamOf(stream, true)!;
            var record = new StoredRecord
            {
                Position = _log.Count,
                Stream = stream,
                Number = LastNumber(events) + 1,
                Id = id,
                Type = type,
                IsJson = isJson,
                Data = data,
                Metadata = metadata,
                Created = DateTime.UtcNow
            };
            _writer!.WriteLine(JsonSerializer.Serialize(record));
            _log.Add(record);
            events.Add(record);

            foreach (var listener in _listeners.Where(l => l.Stream == stream).ToList())
                listener.OnEvent(Resolve(record, listener.ResolveLinkTos));
            return record;
        }

        private StoredRecord AppendLink(string stream, StoredRecord target) =>
            Append(stream, Guid.NewGuid(), LinkEventType, false, Encoding.UTF8.GetBytes($"{target.Number}@{target.Stream}"), Array.Empty<byte>());

        /// <summary>The event a link points at, while that event is still readable.</summary>
        private StoredRecord? LinkTarget(StoredRecord link)
        {
            var text = Encoding.UTF8.GetString(link.Data);
            var at = text.IndexOf('@');
            if (at < 0 || !long.TryParse(text[..at], out var number)) return null;
            var stream = text[(at + 1)..];
            var events = StreamOf(stream);
            var last = LastNumber(events);
            if (number < FirstReadable(stream, last) || number > last) return null;
            return events![(int)number];
        }

        private ResolvedEvent Resolve(StoredRecord record, bool resolveLinkTos)
        {
            // Both commit and prepare position are the record's index in the log here, not the
            // byte offsets into the transaction file that the EventStore server reports.
            var position = new Position(record.Position, record.Position);
            if (!resolveLinkTos || record.Type != LinkEventType) return new ResolvedEvent(record.ToRecorded(), null, position);
            return new ResolvedEvent(LinkTarget(record)?.ToRecorded(), record.ToRecorded(), position);
        }

        /// <summary>Writes the file buffer out once an operation is done.</summary>
        private void Commit()
        {
            // Projections run here under the same lock before the operation returns, so the $ce-
            // and linked streams already hold the new links on the next read. On the EventStore
            // server, projections run apart from writes and can lag behind them.
            RunProjections();
            _writer!.Flush();
        }

        #endregion

        #region operations

        internal WriteResult AppendToStream(string stream, long expectedVersion, IEnumerable<EventData> events)
        {
            lock (_gate)
            {
                CheckExpectedVersion(stream, expectedVersion);
                var last = LastNumber(StreamOf(stream));
                var position = _log.Count - 1L;
                foreach (var data in events)
                {
                    // An event whose id was written before is stored again here with a new number.
                    // The EventStore server can treat a repeated write of the same event ids as
                    // idempotent and not store them a second time.
                    var record = Append(stream, data.EventId, data.Type, data.IsJson, data.Data, data.Metadata);
                    last = record.Number;
                    position = record.Position;
                }

                Commit();
                return new WriteResult(last, new Position(position, position));
            }
        }

        /// <summary>A soft delete: the events are hidden ($tb), and a later append goes on numbering.</summary>
        internal DeleteResult DeleteStream(string stream, long expectedVersion)
        {
            lock (_gate)
            {
                CheckExpectedVersion(stream, expectedVersion);
                var metadata = MetadataOf(stream).Copy().SetTruncateBefore(LastNumber(StreamOf(stream)) + 1).Build();
                var record = Append("$$" + stream, Guid.NewGuid(), MetadataEventType, true, MetadataBytes(metadata), Array.Empty<byte>());
                Commit();
                return new DeleteResult(new Position(record.Position, record.Position));
            }
        }

        internal StreamMetadataResult GetStreamMetadata(string stream)
        {
            lock (_gate)
            {
                var events = StreamOf(stream);
                var last = LastNumber(events);
                var deleted = last >= 0 && FirstReadable(stream, last) > last;
                return new StreamMetadataResult(stream, deleted, LastNumber(StreamOf("$$" + stream)), MetadataOf(stream));
            }
        }

        internal WriteResult SetStreamMetadata(string stream, long expectedMetastreamVersion, StreamMetadata metadata)
        {
            lock (_gate)
            {
                CheckExpectedVersion("$$" + stream, expectedMetastreamVersion);
                var record = Append("$$" + stream, Guid.NewGuid(), MetadataEventType, true, MetadataBytes(metadata), Array.Empty<byte>());
                Commit();
                return new WriteResult(record.Number, new Position(record.Position, record.Position));
            }
        }

        internal StreamEventsSlice ReadForward(string stream, long start, int count, bool resolveLinkTos)
        {
            if (start < 0) throw new ArgumentOutOfRangeException(nameof(start));
            // There is no upper bound on count here, whereas the EventStore client rejects reads
            // of more than 4096 events at once.
            if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));
            lock (_gate)
            {
                var events = StreamOf(stream);
                var last = LastNumber(events);
                var first = FirstReadable(stream, last);
                if (last < 0 || first > last)
                    return new StreamEventsSlice(SliceReadStatus.StreamNotFound, stream, start, ReadDirection.Forward,
                        Array.Empty<ResolvedEvent>(), -1, -1, true);

                var from = Math.Max(start, first);
                var to = Math.Min(last, from + count - 1);
                var slice = new List<ResolvedEvent>();
                for (var number = from; number <= to; number++) slice.Add(Resolve(events![(int)number], resolveLinkTos));
                var next = Math.Max(from, to + 1);
                return new StreamEventsSlice(SliceReadStatus.Success, stream, start, ReadDirection.Forward,
                    slice.ToArray(), next, last, to >= last);
            }
        }

        internal StreamEventsSlice ReadBackward(string stream, long start, int count, bool resolveLinkTos)
        {
            if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));
            lock (_gate)
            {
                var events = StreamOf(stream);
                var last = LastNumber(events);
                var first = FirstReadable(stream, last);
                if (last < 0 || first > last)
                    return new StreamEventsSlice(SliceReadStatus.StreamNotFound, stream, start, ReadDirection.Backward,
                        Array.Empty<ResolvedEvent>(), -1, -1, true);

                var from = start == StreamPosition.End || start > last ? last : start;
                var to = Math.Max(first, from - count + 1);
                var slice = new List<ResolvedEvent>();
                for (var number = from; number >= to; number--) slice.Add(Resolve(events![(int)number], resolveLinkTos));
                var endOfStream = to <= first;
                return new StreamEventsSlice(SliceReadStatus.Success, stream, start, ReadDirection.Backward,
                    slice.ToArray(), endOfStream ? -1 : to - 1, last, endOfStream);
            }
        }

        internal EventReadResult ReadEvent(string stream, long number, bool resolveLinkTos)
        {
            lock (_gate)
            {
                var events = StreamOf(stream);
                var last = LastNumber(events);
                var first = FirstReadable(stream, last);
                if (last < 0 || first > last) return new EventReadResult(EventReadStatus.NoStream, stream, number, null);
                var wanted = number == StreamPosition.End ? last : number;
                if (wanted < first || wanted > last) return new EventReadResult(EventReadStatus.NotFound, stream, number, null);
                return new EventReadResult(EventReadStatus.Success, stream, number, Resolve(events![(int)wanted], resolveLinkTos));
            }
        }

        /// <summary>Hands every event appended to the stream from now on to the listener.</summary>
        internal void Listen(StreamListener listener)
        {
            lock (_gate) _listeners.Add(listener);
        }

        /// <summary>
        /// Starts listening only when no readable event follows afterNumber, so that a catch-up turns
        /// live without a gap; false means there is more to read first.
        /// </summary>
        internal bool ListenFrom(StreamListener listener, long afterNumber)
        {
            lock (_gate)
            {
                var last = LastNumber(StreamOf(listener.Stream));
                if (last > afterNumber && FirstReadable(listener.Stream, last) <= last) return false;
                _listeners.Add(listener);
                return true;
            }
        }

        internal void StopListening(StreamListener listener)
        {
            lock (_gate) _listeners.Remove(listener);
        }

        #endregion

        #region projections

        /// <summary>Runs each enabled projection over the log records it has not seen yet.</summary>
        private void RunProjections()
        {
            var changed = false;
            bool progress;
            do
            {
                progress = false;
                foreach (var projection in _projections.Where(p => p.Enabled))
                {
                    while (projection.Checkpoint + 1 < _log.Count)
                    {
                        projection.Checkpoint++;
                        Project(projection, _log[(int)projection.Checkpoint]);
                        progress = changed = true;
                    }
                }
            } while (progress);

            if (changed) SaveProjections();
        }

        private void Project(ProjectionState projection, StoredRecord record)
        {
            if (projection.Name == ByCategory)
            {
                // The category is the stream name up to its first '-'; system streams and links are
                // not categorised.
                var dash = record.Stream.IndexOf('-');
                if (record.Stream.StartsWith('$') || record.Type.StartsWith('$') || dash <= 0) return;
                AppendLink("$ce-" + record.Stream[..dash], record);
                return;
            }

            if (projection.Query == null) return;
            var (sources, target) = ParseQuery(projection.Query);
            if (!sources.Contains(record.Stream)) return;
            var linked = record.Type == LinkEventType ? LinkTarget(record) : record;
            if (linked != null) AppendLink(target, linked);
        }

        /// <summary>
        /// The queries run here are those the SollaRix server writes:
        /// fromStreams(["a","b"]).when({$any: function(s, e) {linkTo("target", e)} });
        /// </summary>
        private static (string[] Sources, string Target) ParseQuery(string query)
        {
            var match = LinkQuery.Match(query);
            if (!match.Success)
                throw new NotSupportedException("The in-process event store runs only projections of the form " +
                                                "fromStreams([...]).when({$any: function(s, e) {linkTo(\"name\", e)} }).");
            var sources = Regex.Matches(match.Groups["sources"].Value, @"""([^""]+)""").Select(m => m.Groups[1].Value).ToArray();
            return (sources, match.Groups["target"].Value);
        }

        private ProjectionState Projection(string name) =>
            _projections.FirstOrDefault(p => p.Name == name)
            ?? throw new InvalidOperationException($"Projection '{name}' does not exist.");

        internal void SetProjectionEnabled(string name, bool enabled)
        {
            lock (_gate)
            {
                var projection = Projection(name);
                if (enabled && projection.Query == null && projection.Name != ByCategory)
                    throw new NotSupportedException($"The in-process event store does not run the projection '{name}'.");
                projection.Enabled = enabled;
                SaveProjections();
                Commit();
            }
        }

        internal List<(string Name, bool Enabled)> ListProjections()
        {
            lock (_gate) return _projections.Select(p => (p.Name, p.Enabled)).ToList();
        }

        internal void CreateContinuous(string name, string query)
        {
            ParseQuery(query);
            lock (_gate)
            {
                if (_projections.Any(p => p.Name == name))
                    throw new InvalidOperationException($"Projection '{name}' exists already.");
                _projections.Add(new ProjectionState { Name = name, Query = query, Enabled = true });
                SaveProjections();
                Commit();
            }
        }

        internal void UpdateQuery(string name, string query)
        {
            ParseQuery(query);
            lock (_gate)
            {
                var projection = Projection(name);
                if (projection.Query == null) throw new InvalidOperationException($"Projection '{name}' has no query to update.");
                projection.Query = query;
                SaveProjections();
                Commit();
            }
        }

        #endregion
    }
}
