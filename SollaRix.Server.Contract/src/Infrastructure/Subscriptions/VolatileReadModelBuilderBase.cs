/*
 * Read model builder fed by a volatile subscription. Start reports Starting, then hands Settings
 * and ChangeStateAsync to the subscription, which can report later states through that callback.
 * Stop reports Stopping, stops the subscription, then reports Stopped, and Dispose disposes the
 * subscription.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public abstract class VolatileReadModelBuilderBase : ReadModelBuilderBase, IDisposable
{
    protected VolatileReadModelBuilderBase(ILogger logger, IVolatileSubscriptionHandler subscription,
        IMediator mediator) :
        base(logger, mediator)
    {
        Subscription = subscription;
    }

    private IVolatileSubscriptionHandler Subscription { get; }

    /// <summary>
    /// Subclasses should assign this before start, since StartAsync passes it to the subscription
    /// as is.
    /// </summary>
    protected ProjectionSettings? Settings { get; set; }

    public virtual void Dispose()
    {
        Subscription?.Dispose();
    }

    protected override async Task StartAsync()
    {
        await ChangeStateAsync(ReadModelStateEnum.Starting).ConfigureAwait(false);
        await Subscription.StartAsync(Settings, ChangeStateAsync).ConfigureAwait(false);
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        await ChangeStateAsync(ReadModelStateEnum.Stopping).ConfigureAwait(false);
        Subscription.Stop();
        await ChangeStateAsync(ReadModelStateEnum.Stopped).ConfigureAwait(false);
    }
}
