using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

/// <summary>
/// Read model builder fed by a catch-up subscription: it resumes from the last position saved in
/// its position repository and saves the position after each event. Derived builders call
/// Register in their constructor and register their event handlers on the subscription.
/// </summary>
public abstract class CatchupReadModelBuilderBase : ReadModelBuilderBase, IAsyncDisposable, IDisposable
{
    private Func<PositionSavePoint>? _lastPosition;
    private bool _disposed;

    protected CatchupReadModelBuilderBase(ICatchupSubscriptionHandler subscription, ILogger logger, IMediator mediator)
        : base(logger, mediator)
    {
        Subscription = subscription;
        Logger = logger;
    }

    protected ICatchupSubscriptionHandler Subscription { get; }

    protected ILogger Logger { get; }

    protected ProjectionSettings? Settings { get; private set; }

    /// <summary>
    /// True once the subscription has caught up and delivers live events.
    /// </summary>
    protected bool IsLive => Subscription.IsLive;

    /// <summary>
    /// Ties the builder to its position repository and the streams it reads.
    /// </summary>
    protected void Register<T>(IAggregatePositionRepository<T> position, ProjectionSettings settings)
    {
        Settings = settings;
        _lastPosition = position.GetLastPosition;
        Subscription.RegisterPositionUpdater(position.SetLastPositionAsync);
    }

    protected override async Task StartAsync()
    {
        if (Settings == null || _lastPosition == null)
        {
            Logger.LogError("{Name} was not registered before it was started", Name);
            return;
        }

        await ChangeStateAsync(ReadModelStateEnum.Starting).ConfigureAwait(false);
        await Subscription.StartAsync(_lastPosition() ?? new PositionSavePoint(), Settings, ChangeStateAsync)
            .ConfigureAwait(false);
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        await ChangeStateAsync(ReadModelStateEnum.Stopping).ConfigureAwait(false);
        Subscription.Stop();
        await ChangeStateAsync(ReadModelStateEnum.Stopped).ConfigureAwait(false);
    }

    protected virtual ValueTask DisposeAsync(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing) Subscription.Dispose();
            _disposed = true;
        }

        return ValueTask.CompletedTask;
    }

    public async ValueTask DisposeAsync()
    {
        await DisposeAsync(true).ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    public void Dispose()
    {
        DisposeAsync(true).AsTask().GetAwaiter().GetResult();
        GC.SuppressFinalize(this);
    }
}
