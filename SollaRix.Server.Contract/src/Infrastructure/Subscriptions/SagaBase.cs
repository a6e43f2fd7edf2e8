/*
 * Read model builder for sagas that tracks whether a restore is still running. RestoreRunning
 * starts from SagaSettings.RestoreRequired and drops to false when AllReadmodelsLive arrives,
 * after which the overridable AllReadmodelsLiveAsync hook runs.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public abstract class SagaBase : CatchupReadModelBuilderBase, INotificationHandler<AllReadmodelsLive>
{
    public bool RestoreRunning { get; private set; }


    public SagaBase(ICatchupSubscriptionHandler subscription, ILogger logger, IMediator mediator,
        SagaSettings settings) :
        base(subscription, logger, mediator)
    {
        RestoreRunning = settings.RestoreRequired;
    }

    /// <summary>
    /// Does nothing by default; override it to act once all read models are live.
    /// </summary>
    public virtual Task AllReadmodelsLiveAsync()
    {
        return Task.CompletedTask;
    }

    public Task Handle(AllReadmodelsLive notification, CancellationToken cancellationToken)
    {
        Logger.LogInformation("Setting All Readmodels live on {Name}", GetType().Name);
        RestoreRunning = false;
        return AllReadmodelsLiveAsync();
    }
}
