/*
 * Defines a small event-sourced domain for the contract tests. The aggregate keeps its state in a
 * CounterSnapshot and registers a processor for Increment and a hydrator for Incremented. The
 * processor adds events, and the hydrator folds each event's By into Count. IncrementValidator
 * grades By with an error and a warning rule. FakeAggregateRepository stands in for persistence:
 * it records the aggregate's events and can be told to fail every write.
 */
using FluentValidation;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Tests.Contract;

// A minimal event-sourced aggregate for the tests: Increment adds two Incremented events.

public class CounterSnapshot : SnapshotBase
{
    /// <summary>
    /// Enables snapshots for this aggregate with an interval of five events.
    /// </summary>
    public override bool AllowSnapshots => true;

    public override int NumberOfEventsBeforeSnapshot => 5;

    public int Count { get; set; }
}

[BelongsToAggregate(typeof(CounterAggregate))]
public class Increment : CommandBase
{
    public int By { get; set; }
}

[BelongsToAggregate(typeof(CounterAggregate), createNewInstanceOfAggregate: true)]
public class CreateCounter : CommandBase
{
}

public class Incremented : EventBase
{
    public int By { get; set; }
}

public class CounterCreated : EventBase
{
}

public class CounterAggregate : AggregateBase
{
    public CounterAggregate() : base(NullLogger.Instance)
    {
        // The snapshot is created first because Count and Apply both cast Snapshot to
        // CounterSnapshot, and that cast throws for any other type.
        Snapshot = CreateSnapshot<CounterSnapshot>();
        RegisterProcessor<Increment>(Process);
        RegisterHydrator<Incremented>(Apply);
    }

    public override ISnapshot Snapshot { get; protected set; }

    public int Count => ((CounterSnapshot)Snapshot).Count;

    public void MarkDeleted() => IsDeleted = true;

    /// <summary>
    /// Turns the creating command into a CounterCreated event through ToEvent.
    /// </summary>
    public CounterCreated Create(CreateCounter command) => ToEvent<CounterCreated>(command);

    private void Process(Increment command)
    {
        // Two identical events per command, so once both are applied an Increment with By = 3
        // raises Count by 6.
        AddEvent(new Incremented { By = command.By });
        AddEvent(new Incremented { By = command.By });
    }

    private void Apply(Incremented @event) => ((CounterSnapshot)Snapshot).Count += @event.By;
}

public class IncrementValidator : CommandValidator<Increment>
{
    public IncrementValidator()
    {
        // The Name prefix makes the codes "IncrementValidator-1" and "IncrementValidator-2" here.
        // By <= 0 gives the error and By >= 100 the warning, so a single value never triggers
        // both.
        RuleFor(item => item.By).GreaterThan(0).WithErrorCode($"{Name}-1").WithSeverity(Severity.Error);
        RuleFor(item => item.By).LessThan(100).WithErrorCode($"{Name}-2").WithSeverity(Severity.Warning);
    }
}

/// <summary>
/// Records what is persisted; optionally fails every write.
/// </summary>
public class FakeAggregateRepository : IAggregateRepository
{
    /// <summary>
    /// When set, every persist returns a result carrying this exception and records nothing.
    /// </summary>
    public Exception? Failure { get; set; }

    public List<IAggregateEvent> Written { get; } = new();

    public Task<PersistanceResult> PersistAsync<T>(T aggregate) where T : AggregateBase =>
        PersistAsync(aggregate, typeof(T));

    public Task<PersistanceResult> PersistAsync(AggregateBase aggregate, Type type)
    {
        var result = new PersistanceResult();
        if (Failure != null)
        {
            result.AddException(Failure);
            return Task.FromResult(result);
        }

        // Events go both to Written, which accumulates across calls, and to this call's result.
        foreach (var @event in aggregate.Events)
        {
            Written.Add(@event);
            result.PersistedEvents.Add(@event);
        }

        // The next version is the highest event version plus one; versions 3 and 4 give 5. An
        // aggregate with no events makes Max throw.
        result.NextVersionNumber = aggregate.Events.Max(item => item.VersionNumber) + 1;
        return Task.FromResult(result);
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Only persisting is supported; every read, copy, import and snapshot member throws
    /// NotSupportedException.
    /// </summary>
    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id) where T : AggregateBase => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetEventsAsync<T>(Guid id, long versionNumber) where T : AggregateBase => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetEventsAsync(Type type, Guid id) => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetAllEventsAsync<T>(Guid id) where T : AggregateBase => throw new NotSupportedException();
    public Task<IList<IAggregateEvent>> GetAllEventsAsync(Type type, Guid id) => throw new NotSupportedException();
    public Task<PersistanceResult> DeleteAsync<T>(T response) where T : AggregateBase => throw new NotSupportedException();
    public Task<PersistanceResult> CopyAsync<T>(Guid sourceId, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase => throw new NotSupportedException();
    public Task<PersistanceResult> CopyAsync<T>(IList<IAggregateEvent> events, Guid destinationId, IDictionary<Type, Func<IAggregateEvent, IAggregateEvent>> converters) where T : AggregateBase => throw new NotSupportedException();
    public Task ImportEventsAsync(Guid id, IList<IAggregateEvent> aggregateEvents, Type type) => throw new NotSupportedException();
    public Task<bool> ExistsAsync<T>(Guid id) where T : AggregateBase => throw new NotSupportedException();
    public Task<long> LastVersionNumberAsync<T>(Guid id) where T : AggregateBase => throw new NotSupportedException();
    public Task<long> LastVersionNumberAsync(Type type, Guid id) => throw new NotSupportedException();
    public Task TakeSnapshotAsync<T>(T aggregate) where T : AggregateBase => throw new NotSupportedException();
}
