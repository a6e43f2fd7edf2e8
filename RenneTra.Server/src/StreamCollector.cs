/*
 * Keeps a registry of named streams, which are created on demand through a factory, and reports on
 * them. Names are lower-cased on every lookup and registration, so case does not matter. A shared
 * one-second timer turns the registry into a list of each stream's LastState, and the
 * constructor's subscriptions keep it running and log the totals. Dispose ends those subscriptions
 * and disposes every stream created here.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RenneTra.Shared;
using Microsoft.Extensions.Logging;

namespace RenneTra.Server;

public class StreamCollector : IStreamCollector
{
    private readonly ILogger<StreamCollector> _logger;
    private readonly IFactory<IStream, StreamConfig> _streamFactory;

    private readonly ConcurrentDictionary<string, IStream> _registry = new();
    private readonly Subject<CurrentStreamState> _streamStateSubject = new();
    private readonly Subject<string> _streamAddedSubject = new();

    /// <summary>
    /// Lets only one RegisterStream run at a time, so two callers with the same name cannot both
    /// create a stream; lookups do not take it.
    /// </summary>
    private readonly SemaphoreSlim _isAvailable = new(1, 1);

    private readonly CompositeDisposable _disposables = new();

    public StreamCollector(ILogger<StreamCollector> logger, IFactory<IStream, StreamConfig> streamFactory)
    {
        _logger = logger;
        _streamFactory = streamFactory;

        // Ticks with an empty registry emit nothing, so subscribers see a list only once at least
        // one stream exists.
        State =
            Observable
                .Interval(TimeSpan.FromSeconds(1), TaskPoolScheduler.Default)
                .Select(_ => _registry)
                .Where(item => !item.IsEmpty)
                .Select(item => item.Values.Select(x => x.LastState).ToList())
                .Publish()
                .RefCount();

        // Anonymous types compare by value, so the totals are logged only when the count, the
        // rates or the queue sum change.
        _disposables.Add(State
            .Where(item => item.Any())
            .Select(item =>
                new
                {
                    StreamsActive = item.Count, RateAdded = item.Sum(x => x.RateAddsPerSecond),
                    RateTransferred = item.Sum(x => x.RateTransferPerSecond),
                    Queue = item.Sum(x => (long)x.ItemsInQueue)
                })
            .DistinctUntilChanged()
            .Subscribe(item =>
            {
                _logger.LogDebug(
                    "StreamsActive: {StreamsActive}, RateAdded:{RateAdded}, RateTransferred:{RateTransferred}, Queue:{Queue}",
                    item.StreamsActive, item.RateAdded, item.RateTransferred, item.Queue);
            }));

        _disposables.Add(State.Where(item => !item.Any()).Subscribe(_ =>
        {
            _logger.LogDebug(
                "StreamsActive: {StreamsActive}, RateAdded:{RateAdded}, RateTransferred:{RateTransferred}, Queue:{Queue}",
                0, 0, 0, 0);
        }));

        _disposables.Add(State.Subscribe(item =>
        {
            // Skips the loop unless trace logging is enabled.
            if (!_logger.IsEnabled(LogLevel.Trace)) return;
            foreach (var x in item)
                _logger.LogTrace(
                    "Stream:{StreamName} State -> Add:{Add}, Rate:{Rate}, Dropped:{Dropped}, State:{State}, Queue{Queue}, TypeAdded:{TypeAdded}, TypeTransferred:{TypeTransferred} ",
                    x.StreamName, x.ItemsAdded, x.RateAddsPerSecond, x.ItemsDropped, x.BufferState, x.ItemsInQueue,
                    x.LastAddedItemType, x.LastTransferredItemType);
        }));
    }

    /// <summary>
    /// Copies the lower-cased keys at call time, so streams registered later do not appear in the
    /// returned list.
    /// </summary>
    public IReadOnlyList<string> RegisteredStreams => new ReadOnlyCollection<string>(_registry.Keys.ToList());

    public bool StreamExists(string streamName)
    {
        return _registry.ContainsKey(streamName.ToLower());
    }

    public IStream GetStream(string streamName)
    {
        if (_registry.TryGetValue(streamName.ToLower(), out var stream))
        {
            _logger.LogTrace("Returning Stream. StreamName : {StreamName}", stream.StreamName);
            return stream;
        }

        // A missing name throws instead of returning null, so check with StreamExists first.
        throw new ArgumentException("Stream with Name does not exists", nameof(streamName));
    }

    public IObservable<IList<CurrentStreamState>> State { get; }

    public IObservable<string> StreamsAdded => _streamAddedSubject;

    public IStream RegisterStream(string streamName, int capacity = 1000, int warningAtCapacity = 900,
        StreamFullMode mode = StreamFullMode.Wait)
    {
        if (string.IsNullOrWhiteSpace(streamName))
            throw new ArgumentException("StreamName must not be Null, Empty or Whitespace", nameof(streamName));

        try
        {
            _isAvailable.Wait();

            var name = streamName.ToLower();

            // An existing stream is returned as it is, even when its capacity, warning level or
            // mode differ from the arguments.
            if (_registry.ContainsKey(name)) return _registry[name];


            _logger.LogInformation("Creating new Stream. StreamName {StreamName}", name);

            // Reading Value makes the factory's Lazy build the stream here.
            var stream = _streamFactory.Create(new StreamConfig(name, capacity, warningAtCapacity, mode)).Value;

            // Each stream's state is forwarded into one shared subject; the subscription and the
            // stream are both disposed with the collector.
            _disposables.Add(stream.State.Subscribe(_streamStateSubject));
            _disposables.Add(stream);

            // StreamsAdded reports a name only when it is newly added.
            if (_registry.TryAdd(name, stream)) _streamAddedSubject.OnNext(name);

            return stream;
        }
        finally
        {
            // Released in finally, so an exception from the factory does not block later
            // registrations.
            _isAvailable.Release();
        }
    }

    public void Dispose()
    {
        _disposables.Dispose();
        _streamStateSubject.Dispose();
        _streamAddedSubject.Dispose();
    }
}
