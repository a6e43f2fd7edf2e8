using FluentValidation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Handlers;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate;

namespace SollaRix.Server.Tests.Experiment;

/// <summary>
/// The event-sourced command pipeline as the server joins it (validation decorator around
/// CommandHandler&lt;T&gt;), writing to an in-memory event stream per aggregate.
/// </summary>
public sealed class ExperimentTestKit : IAsyncDisposable
{
    public MemoryAggregateRepository Repository { get; } = new();

    public static Task<ExperimentTestKit> StartAsync() => Task.FromResult(new ExperimentTestKit());

    public Task<CommandResult> SendAsync<T>(T command, params IValidator<T>[] validators) where T : ICommand
    {
        var handler = new CommandHandlerValidationDecorator<T>(
            new CommandHandler<T>(Repository, NullLoggerFactory.Instance), validators,
            NullLogger<CommandHandlerValidationDecorator<T>>.Instance);
        return handler.HandleAsync(command);
    }

    public async Task<TAggregate> LoadAsync<TAggregate>(Guid id) where TAggregate : AggregateBase =>
        (TAggregate)Activator.CreateInstance(typeof(TAggregate), await Repository.GetEventsAsync<TAggregate>(id), (ILogger)NullLogger.Instance)!;

    public ValueTask DisposeAsync() => ValueTask.CompletedTask;
}

/// <summary>
/// Streams of events per aggregate with the store's expected-version rule: the first new event
/// carries the number of the last stored one (-1 for a new stream).
/// </summary>
public sealed class MemoryAggregateRepository : IAggregateRepository
{
    private readonly Dictionary<(Type, Guid), List<IAggregateEvent>> _streams = new();

    private List<IAggregateEvent> Stream(Type type, Guid id) =>
        _streams.TryGetValue((type, id), out var stream) ? stream : _streams[(type, id)] = new List<IAggregateEvent>();

    public Task<PersistanceResult> PersistAsync<T>(T aggregate) where T : AggregateBase => PersistAsync(aggregate, aggregate.GetType());

    public Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type)
    {
        var result = new PersistanceResult();
        var stream = Stream(type, aggregate.Id);
        var events = aggregate.Events.OrderBy(item => item.VersionNumber).ToList();
        if (!events[0].IgnoreConcurrency && events[0].VersionNumber != stream.Count - 1)
        {
            result.AddException(new ConcurrencyException($"Expected version {events[0].VersionNumber}, stream is at {stream.Count - 1}"));
            return Task.FromResult(result);
        }

        stream.AddRange(events);
        events.ForEach(item => result.PersistedEvents.Add(item));
        result.NextVersionNumber = stream.Count - 1;
        return Task.FromResult(result);
    }

    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase => GetEventsAsync(typeof(T), id);
    public Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id) => Task.FromResult<IList<IAggregateEvent>>(Stream(type, id).ToList());
    public Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase => Task.FromResult((long)Stream(typeof(T), id).Count - 1);
    public void Dispose() { }

    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id) => throw new NotSupportedException();
    public Task<PersistanceResult> DeleteAsync<T>(T response) where T : AggregateBase => throw new NotSupportedException();
    public Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase => throw new NotSupportedException();
    public Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase => throw new NotSupportedException();
    public Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type) => throw new NotSupportedException();
    public Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase => Task.FromResult(_streams.ContainsKey((typeof(T), id)));
    public Task<long> LastVersionNumberAsync(Type type, Guid id) => throw new NotSupportedException();
    public Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase => throw new NotSupportedException();
}
