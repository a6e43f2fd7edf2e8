/*
 * Checks how ReadmodelStateResponder brings read models up in priority order, using fake
 * mediators. Registered models are started one priority at a time: the responder publishes
 * StartReadmodels, and the fake mediator answers by reporting state changes for every model of
 * that priority back to the responder. When all of them are Live, the next priority must start.
 * After the last one, AllReadmodelsLive must be published exactly once. Publishing can come from
 * other threads, so each test polls a locked copy of Published until AllReadmodelsLive appears or
 * its time limit runs out.
 */
using MediatR;
using Microsoft.Extensions.Logging.Abstractions;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using SollaRix.Server.Services.EventResponders.ReadmodelState;

namespace SollaRix.Server.Tests.Contexts;

public class ReadmodelStartTests
{
    /// <summary>
    /// Read models whose subscriptions start at once (as the in-process event store's do) report
    /// Starting and Live from within the StartReadmodels notification.
    /// </summary>
    private sealed class AtOnceStartingMediator(Dictionary<string, int> readmodels) : IMediator
    {
        /// <summary>
        /// The responder needs the mediator in its constructor, so it is set here afterwards and
        /// must be in place before the first registration is handled.
        /// </summary>
        public ReadmodelStateResponder? Responder { get; set; }
        public List<object> Published { get; } = new();

        public async Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default)
            where TNotification : INotification
        {
            // Publish can run on other threads than the test's, so additions and the test's
            // snapshot lock the same list.
            lock (Published) Published.Add(notification!);
            if (notification is not StartReadmodels start) return;
            // The state changes are handled from inside the responder's own StartReadmodels
            // publish, before that call returns.
            foreach (var (name, priority) in readmodels.Where(item => item.Value == start.RestorePriority))
            {
                await Responder!.Handle(new ReadmodelStateChanged(name, ReadModelStateEnum.Starting, priority), cancellationToken);
                await Responder.Handle(new ReadmodelStateChanged(name, ReadModelStateEnum.Live, priority), cancellationToken);
            }
        }

        /// <summary>
        /// Only Publish is implemented; every Send or CreateStream call throws. An object that is
        /// not an INotification fails the cast.
        /// </summary>
        public Task Publish(object notification, CancellationToken cancellationToken = default) => Publish((INotification)notification, cancellationToken);
        public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest => throw new NotSupportedException();
        public Task<object?> Send(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<object?> CreateStream(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    [Fact]
    public async Task Read_models_that_go_live_at_once_start_priority_after_priority_until_all_are_live()
    {
        // Four models with four different priorities should give four batches.
        var readmodels = new Dictionary<string, int> { ["Materials"] = 20, ["Lists"] = 30, ["Graphs"] = 50, ["Experiments"] = 100 };
        var mediator = new AtOnceStartingMediator(readmodels);
        using var responder = new ReadmodelStateResponder(NullLogger<ReadmodelStateResponder>.Instance, mediator);
        mediator.Responder = responder;

        foreach (var (name, priority) in readmodels)
            await responder.Handle(new RegisterReadmodel(name, priority), CancellationToken.None);

        // Polls for at most 100 × 100 ms, about 10 seconds.
        for (var i = 0; i < 100 && !Published().OfType<AllReadmodelsLive>().Any(); i++)
            await Task.Delay(100);

        // One StartReadmodels per priority, in ascending order.
        Assert.Equal([20, 30, 50, 100], Published().OfType<StartReadmodels>().Select(item => item.RestorePriority));
        Assert.Single(Published().OfType<AllReadmodelsLive>());

        // Copies the list under the same lock as the publishers, so LINQ never enumerates it while
        // another thread adds to it.
        List<object> Published()
        {
            lock (mediator.Published) return mediator.Published.ToList();
        }
    }

    /// <summary>
    /// Read models that catch up with events report Live from their own subscription threads, all
    /// at about the same time, and one may stop after it went live; the last change must still
    /// start the next priority.
    /// </summary>
    private sealed class ConcurrentlyLiveMediator(Dictionary<string, int> readmodels) : IMediator
    {
        public ReadmodelStateResponder? Responder { get; set; }
        public List<object> Published { get; } = new();

        public async Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default)
            where TNotification : INotification
        {
            lock (Published) Published.Add(notification!);
            if (notification is not StartReadmodels start) return;
            // Materialized so the Barrier's participant count equals the batch size, 16 in the
            // test below.
            var batch = readmodels.Where(item => item.Value == start.RestorePriority).ToList();
            foreach (var (name, priority) in batch)
                await Responder!.Handle(new ReadmodelStateChanged(name, ReadModelStateEnum.Starting, priority), cancellationToken);
            // The barrier holds every thread until all have arrived, so the Live reports of a
            // batch race each other.
            using var go = new Barrier(batch.Count);
            // Dedicated threads block on the barrier and on GetResult. With all of a batch's
            // threads waiting at once, none depends on a free thread-pool thread.
            var threads = batch.Select(item => new Thread(() =>
            {
                go.SignalAndWait();
                Responder!.Handle(new ReadmodelStateChanged(item.Key, ReadModelStateEnum.Live, item.Value), CancellationToken.None).GetAwaiter().GetResult();
                // The first of each batch then stops on its own, as the snapshot service of an
                // aggregate that allows no snapshots does on its first event.
                if (item.Key.EndsWith("-0"))
                    foreach (var state in new[] { ReadModelStateEnum.Stopping, ReadModelStateEnum.Stopped, ReadModelStateEnum.TerminationSignalReceived })
                        Responder.Handle(new ReadmodelStateChanged(item.Key, state, item.Value), CancellationToken.None).GetAwaiter().GetResult();
            })).ToList();
            threads.ForEach(thread => thread.Start());
            // Join keeps this Publish running until every Live and stop report of the batch has
            // been handled.
            threads.ForEach(thread => thread.Join());
        }

        public Task Publish(object notification, CancellationToken cancellationToken = default) => Publish((INotification)notification, cancellationToken);
        public Task<TResponse> Send<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task Send<TRequest>(TRequest request, CancellationToken cancellationToken = default) where TRequest : IRequest => throw new NotSupportedException();
        public Task<object?> Send(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<TResponse> CreateStream<TResponse>(IStreamRequest<TResponse> request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public IAsyncEnumerable<object?> CreateStream(object request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    [Fact]
    public async Task Read_models_that_go_live_at_the_same_time_on_their_own_threads_or_stop_after_going_live_still_start_the_next_priority()
    {
        // 8 rounds of 16 models named R{round}-{i}, with priority 10 + round: 128 models across
        // priorities 10 to 17.
        var readmodels = Enumerable.Range(0, 8).SelectMany(round => Enumerable.Range(0, 16).Select(i => ($"R{round}-{i}", 10 + round)))
            .ToDictionary(item => item.Item1, item => item.Item2);
        var mediator = new ConcurrentlyLiveMediator(readmodels);
        using var responder = new ReadmodelStateResponder(NullLogger<ReadmodelStateResponder>.Instance, mediator);
        mediator.Responder = responder;

        foreach (var (name, priority) in readmodels)
            await responder.Handle(new RegisterReadmodel(name, priority), CancellationToken.None);

        // Up to 300 × 100 ms, about 30 seconds, for eight batches of threads.
        for (var i = 0; i < 300 && !Published().OfType<AllReadmodelsLive>().Any(); i++)
            await Task.Delay(100);

        // Each of priorities 10 to 17 starts exactly once and in order, even though model 0 of
        // each batch stops after going live.
        Assert.Equal(Enumerable.Range(10, 8), Published().OfType<StartReadmodels>().Select(item => item.RestorePriority));
        Assert.Single(Published().OfType<AllReadmodelsLive>());

        List<object> Published()
        {
            lock (mediator.Published) return mediator.Published.ToList();
        }
    }
}
