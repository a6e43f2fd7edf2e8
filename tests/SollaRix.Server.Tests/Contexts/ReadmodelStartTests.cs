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
        public ReadmodelStateResponder? Responder { get; set; }
        public List<object> Published { get; } = new();

        public async Task Publish<TNotification>(TNotification notification, CancellationToken cancellationToken = default)
            where TNotification : INotification
        {
            lock (Published) Published.Add(notification!);
            if (notification is not StartReadmodels start) return;
            foreach (var (name, priority) in readmodels.Where(item => item.Value == start.RestorePriority))
            {
                await Responder!.Handle(new ReadmodelStateChanged(name, ReadModelStateEnum.Starting, priority), cancellationToken);
                await Responder.Handle(new ReadmodelStateChanged(name, ReadModelStateEnum.Live, priority), cancellationToken);
            }
        }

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
        var readmodels = new Dictionary<string, int> { ["Materials"] = 20, ["Lists"] = 30, ["Graphs"] = 50, ["Experiments"] = 100 };
        var mediator = new AtOnceStartingMediator(readmodels);
        using var responder = new ReadmodelStateResponder(NullLogger<ReadmodelStateResponder>.Instance, mediator);
        mediator.Responder = responder;

        foreach (var (name, priority) in readmodels)
            await responder.Handle(new RegisterReadmodel(name, priority), CancellationToken.None);

        for (var i = 0; i < 100 && !Published().OfType<AllReadmodelsLive>().Any(); i++)
            await Task.Delay(100);

        Assert.Equal([20, 30, 50, 100], Published().OfType<StartReadmodels>().Select(item => item.RestorePriority));
        Assert.Single(Published().OfType<AllReadmodelsLive>());

        List<object> Published()
        {
            lock (mediator.Published) return mediator.Published.ToList();
        }
    }
}
