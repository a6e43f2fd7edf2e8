/*
 * Base for hosted read model builders that start in priority order. Host start only announces the
 * builder, by publishing RegisterReadmodel with its name and RestorePriority. The real work runs
 * in the derived StartAsync() when a StartReadmodels notification carries the same priority. State
 * changes go through ChangeStateAsync, which logs the change, stores the state and publishes
 * ReadmodelStateChanged.
 */
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.Internal.Readmodel;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public abstract class ReadModelBuilderBase : IHostedService, INotificationHandler<StartReadmodels>
{
    private readonly ILogger _logger;
    private ReadModelStateEnum _stateEnum;

    public ReadModelBuilderBase(ILogger logger, IMediator mediator)
    {
        _logger = logger;
        Mediator = mediator;
    }
    /// <summary>
    /// Subclasses must set this before host start, because both registration and StartReadmodels
    /// matching use it; builders left at 100 start together.
    /// </summary>
    protected int RestorePriority { get; set; } = 100; 

    protected string Name => GetType().GetFriendlyName();


    protected IMediator Mediator { get; }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        return Mediator.Publish(new RegisterReadmodel(Name, RestorePriority), cancellationToken);
    }

    public abstract Task StopAsync(CancellationToken cancellationToken);

    public Task Handle(StartReadmodels notification, CancellationToken cancellationToken)
    {
        if (notification.RestorePriority != RestorePriority) return Task.CompletedTask;
        return StartAsync();
    }


    protected async Task WriteVersionNumberAsync<T>(IAggregateEvent @event, IReadModelReader<T> readModelReader,
        IReadModelWriter<T> readModelWriter, Expression<Func<T, bool>> predicate)
        where T : ResponseBase
    {
        // Every read model matching the predicate gets the event's version number and is upserted
        // one at a time, in query order.
        var query = readModelReader.Get().Where(predicate);

        foreach (var model in query)
        {
            model.VersionNumber = @event.VersionNumber;
            await readModelWriter.UpsertAsync(model).ConfigureAwait(false);
        }
    }

    protected abstract Task StartAsync();

    protected Task ChangeStateAsync(ReadModelStateEnum newStateEnum)
    {
        _logger.LogInformation("{Type} -> Changing State to {State}", GetType().GetFriendlyName(),
            newStateEnum);
        _stateEnum = newStateEnum;
        return Mediator.Publish(new ReadmodelStateChanged(Name, _stateEnum, RestorePriority));
    }
}
