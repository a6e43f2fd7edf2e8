/*
 * Tests the catch-up read-model builder base through CounterReadModelBuilder. The fakes around it
 * record what the builder does: RecordingMediator keeps every published notification in order,
 * FakeCatchupSubscription records start, stop, dispose and registered handlers, and FakePositions
 * holds a save point. The builder announces itself with its restore priority when the host starts,
 * starts its subscription only in the matching restore round, writes processed positions back, and
 * reports state changes. A second class tests the cache decorator's handling of long-running
 * queries.
 */
using MediatR;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;

namespace SollaRix.Server.Tests.Contract;

/// <summary>
/// Only Publish is supported: both overloads append to Published in call order, which the tests
/// read to check registrations and state sequences.
/// </summary>
public class RecordingMediator : IMediator
{
    public List<object> Published { get; } = new();

    public Task Publish(object notification, CancellationToken cancellationToken = default)
    {
        Published.Add(notification);
        return Task.CompletedTask;
    }

    public Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default)
        where TNotification : INotification
    {
        Published.Add(notification!);
        return Task.CompletedTask;
    }

    public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest => throw new NotSupportedException();
    public Task<object?> Send(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    public IAsyncEnumerable<object?> CreateStream(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
}

public class FakeCatchupSubscription : ICatchupSubscriptionHandler
{
    /// <summary>
    /// Holds the updater the builder registers, so a test can call it as a subscription would after
    /// handling an event.
    /// </summary>
    public Func<long, Guid, Task>? PositionUpdater { get; private set; }
    public PositionSavePoint? StartedAt { get; private set; }
    public ProjectionSettings? StartedWith { get; private set; }
    public bool Stopped { get; private set; }
    public bool Disposed { get; private set; }
    public Dictionary<Type, Delegate> Handlers { get; } = new();

    public Func<IAggregateEvent, Task>? NotProcessedCallback { get; set; }
    public bool IsLive { get; set; }

    public void RegisterPositionUpdater(Func<long, Guid, Task> updater) => PositionUpdater = updater;

    public void RegisterEventHandler<TEvent>(Func<TEvent, Task> action) where TEvent : IAggregateEvent => Handlers.Add(typeof(TEvent), action);

    /// <summary>
    /// Records where and how it was started, then reports Live through the callback as if catch-up
    /// finished at once.
    /// </summary>
    public async Task StartAsync(PositionSavePoint savePoint, ProjectionSettings settings, Func<ReadModelStateEnum, Task> changeStateAsync)
    {
        StartedAt = savePoint;
        StartedWith = settings;
        IsLive = true;
        await changeStateAsync(ReadModelStateEnum.Live);
    }

    public void Stop() => Stopped = true;

    public void Dispose() => Disposed = true;
}

public class FakePositions : IAggregatePositionRepository<CounterReadModelBuilder>
{
    /// <summary>
    /// Starts at position 41 so the start test can see that the builder resumes from the saved
    /// position.
    /// </summary>
    public PositionSavePoint Saved { get; set; } = new() { Position = 41, Id = "counter" };

    public PositionSavePoint GetLastPosition() => Saved;

    public Task SetLastPositionAsync(long value, Guid processedId)
    {
        // Position and last processed id are replaced, while the save point's Id carries over from
        // the previous one.
        Saved = new PositionSavePoint { Position = value, LastProcessedId = processedId, Id = Saved.Id };
        return Task.CompletedTask;
    }
}

public class CounterReadModelBuilder : CatchupReadModelBuilderBase
{
    public CounterReadModelBuilder(ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<CounterReadModelBuilder> positions,
        IMediator mediator, int restorePriority)
        : base(subscription, NullLogger.Instance, mediator)
    {
        RestorePriority = restorePriority;
        // A single-aggregate projection, so the subscription reads "$ce-counteraggregate"
        // directly.
        Register(positions, new ProjectionSettings(typeof(CounterAggregate), typeof(CounterReadModelBuilder)));
        // A no-op handler, registered so a test can see that the subscription received it.
        subscription.RegisterEventHandler<Incremented>(_ => Task.CompletedTask);
    }

    public bool Live => IsLive;
}

public class ReadModelBuilderTests
{
    [Fact]
    public async Task A_builder_registers_with_its_restore_priority_when_the_host_starts()
    {
        var mediator = new RecordingMediator();
        var builder = new CounterReadModelBuilder(new FakeCatchupSubscription(), new FakePositions(), mediator, 300);

        // Host start publishes exactly one notification, a RegisterReadmodel with the name and
        // priority.
        await builder.StartAsync(CancellationToken.None);

        var registration = Assert.IsType<RegisterReadmodel>(Assert.Single(mediator.Published));
        Assert.Equal(300, registration.RestorePriority);
        Assert.Equal(nameof(CounterReadModelBuilder), registration.ReadmodelName);
    }

    [Fact]
    public async Task A_builder_starts_only_in_its_own_restore_round_and_resumes_from_the_saved_position()
    {
        var mediator = new RecordingMediator();
        var subscription = new FakeCatchupSubscription();
        var positions = new FakePositions();
        var builder = new CounterReadModelBuilder(subscription, positions, mediator, 300);

        // Round 100 is not this builder's priority of 300, so the subscription stays unstarted.
        await builder.Handle(new StartReadmodels(100), CancellationToken.None);
        Assert.Null(subscription.StartedAt);

        await builder.Handle(new StartReadmodels(300), CancellationToken.None);

        // Resumes from the 41 held by FakePositions. Starting comes from the builder and Live from
        // the subscription's callback, in that order.
        Assert.Equal(41, subscription.StartedAt!.Position);
        Assert.Equal("$ce-counteraggregate", subscription.StartedWith!.ProjectionName);
        Assert.True(builder.Live);
        Assert.Equal(new[] { ReadModelStateEnum.Starting, ReadModelStateEnum.Live },
            mediator.Published.OfType<ReadmodelStateChanged>().Select(item => item.StateEnum));
        Assert.Contains(typeof(Incremented), subscription.Handlers.Keys);
    }

    [Fact]
    public async Task Processed_positions_are_written_back_to_the_position_repository()
    {
        var subscription = new FakeCatchupSubscription();
        var positions = new FakePositions();
        // The builder itself is discarded: construction alone registers the position updater with
        // the subscription.
        _ = new CounterReadModelBuilder(subscription, positions, new RecordingMediator(), 100);
        var eventId = Guid.NewGuid();

        await subscription.PositionUpdater!(57, eventId);

        Assert.Equal(57, positions.Saved.Position);
        Assert.Equal(eventId, positions.Saved.LastProcessedId);
    }

    [Fact]
    public async Task Stopping_reports_stopping_then_stopped_and_disposing_ends_the_subscription()
    {
        var mediator = new RecordingMediator();
        var subscription = new FakeCatchupSubscription();
        var builder = new CounterReadModelBuilder(subscription, new FakePositions(), mediator, 100);

        // Stopping publishes Stopping then Stopped and stops the subscription; disposing then
        // disposes the subscription.
        await builder.StopAsync(CancellationToken.None);
        await builder.DisposeAsync();

        Assert.True(subscription.Stopped);
        Assert.True(subscription.Disposed);
        Assert.Equal(new[] { ReadModelStateEnum.Stopping, ReadModelStateEnum.Stopped },
            mediator.Published.OfType<ReadmodelStateChanged>().Select(item => item.StateEnum));
    }
}

/// <summary>
/// For a long-running query, the decorator starts the handler and answers StillProcessingException
/// until the handler's result sits in the cache.
/// </summary>
public class LongRunningQueryTests : IDisposable
{
    private record SlowQuery : ILongRunningQuery
    {
        public Guid CorrelationId { get; init; }
    }

    private class Answer : IResponse
    {
        public Guid ResponseId { get; } = Guid.NewGuid();

        public bool IsSuccessful { get; set; } = true;
    }

    private class GatedHandler : IHandleSingleQuery<SlowQuery, Answer>
    {
        /// <summary>
        /// RunContinuationsAsynchronously keeps SetResult from running the handler's continuation
        /// inline on the test thread.
        /// </summary>
        public TaskCompletionSource<Answer> Gate { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Counted with Interlocked because the decorator may call the handler off the test thread.
        /// </summary>
        public int Calls;

        public Task<Answer?> HandleAsync(SlowQuery query, CancellationToken token)
        {
            Interlocked.Increment(ref Calls);
            // The handler's task completes only when the test sets Gate, which lets the test hold
            // the query in progress.
            return Gate.Task.ContinueWith(task => (Answer?)task.Result, token);
        }
    }

    private readonly GatedHandler _handler = new();
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets an empty cache, disposed in
    /// Dispose.
    /// </summary>
    private readonly MemoryCache _cache = new(new MemoryCacheOptions());
    private readonly SingleQueryHandlerCacheDecorator<SlowQuery, Answer> _decorator;
    private readonly SlowQuery _query = new() { CorrelationId = Guid.NewGuid() };

    public LongRunningQueryTests() =>
        _decorator = new(_handler, NullLogger<SingleQueryHandlerCacheDecorator<SlowQuery, Answer>>.Instance, _cache);

    public void Dispose() => _cache.Dispose();

    [Fact]
    public async Task A_long_running_query_answers_still_processing_until_its_cached_answer_is_ready()
    {
        // Both calls before the gate opens throw. The final Calls == 1 shows that the second call
        // did not start another run.
        await Assert.ThrowsAsync<StillProcessingException>(() => _decorator.HandleAsync(_query, CancellationToken.None));
        await Assert.ThrowsAsync<StillProcessingException>(() => _decorator.HandleAsync(_query, CancellationToken.None));

        var answer = new Answer();
        _handler.Gate.SetResult(answer);
        Answer? result = null;
        // Polls up to 100 times, 20 ms apart, until the cached answer comes back.
        for (var attempt = 0; attempt < 100 && result == null; attempt++)
        {
            try
            {
                result = await _decorator.HandleAsync(_query, CancellationToken.None);
            }
            catch (StillProcessingException)
            {
                await Task.Delay(20);
            }
        }

        // Same asserts that the very instance the handler produced is returned.
        Assert.Same(answer, result);
        Assert.Equal(1, _handler.Calls);
    }

    [Fact]
    public async Task A_long_running_query_whose_handler_threw_is_started_again()
    {
        await Assert.ThrowsAsync<StillProcessingException>(() => _decorator.HandleAsync(_query, CancellationToken.None));
        // After the handler fails, each call keeps throwing StillProcessingException. The loop
        // ends once the handler has been called a second time.
        _handler.Gate.SetException(new InvalidOperationException("read model not ready"));
        for (var attempt = 0; attempt < 100 && _handler.Calls < 2; attempt++)
        {
            await Task.Delay(20);
            await Assert.ThrowsAsync<StillProcessingException>(() => _decorator.HandleAsync(_query, CancellationToken.None));
        }

        // A retry that finds the second run failed too starts a third, so two is the least.
        Assert.True(_handler.Calls >= 2);
    }
}
