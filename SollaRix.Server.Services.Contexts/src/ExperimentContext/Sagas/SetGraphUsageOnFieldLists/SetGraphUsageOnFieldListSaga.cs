/*
 * Turns series creation and deletion events from the graph aggregate's event stream into commands
 * that add or remove a series usage on the field list the series belongs to. The constructor
 * registers a stored subscription position and one handler per event type. Both handlers return
 * without sending anything while the base's RestoreRunning flag is set. The removal command
 * carries the field list's last version number read from the repository, while the add command
 * sets IgnoreConcurrency and reads no version. Both commands are sent with IsValidated already
 * set.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Events;
using MediatR;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SetGraphUsageOnFieldLists;

public class SetGraphUsageOnFieldListSaga : SagaBase
{
    private readonly IHandleCommand<AddSeriesUsage> _addSeriesUsage;
    private readonly IHandleCommand<RemoveSeriesUsage> _removeSeriesUsage;
    private readonly IAggregateRepository _repository;

    public SetGraphUsageOnFieldListSaga(ILogger<SetGraphUsageOnFieldListSaga> logger, IAggregateRepository repository, ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<SetGraphUsageOnFieldListSaga> position, IHandleCommand<AddSeriesUsage> addSeriesUsage, IHandleCommand<RemoveSeriesUsage> removeSeriesUsage, IMediator mediator,
        SagaSettings settings)
        : base(subscription, logger, mediator, settings)
    {
        _repository = repository;
        _addSeriesUsage = addSeriesUsage;
        _removeSeriesUsage = removeSeriesUsage;
        // Ties the subscription position store to projection settings built from the graph
        // aggregate type and this saga's type.
        Register<SetGraphUsageOnFieldListSaga>(position, new ProjectionSettings(typeof(GraphAggregate), typeof(SetGraphUsageOnFieldListSaga)));
        subscription.RegisterEventHandler<SeriesCreated>(HandleAsync);
        subscription.RegisterEventHandler<SeriesDeleted>(HandleAsync);
    }

    private async Task HandleAsync(SeriesDeleted @event)
    {
        if (RestoreRunning)
            return;

        // The removal command's VersionNumber comes from this lookup on the field list, not from
        // anything in the graph event.
        var fieldListVersion = await _repository.LastVersionNumberAsync<FieldListAggregate>(@event.FieldListId).ConfigureAwait(false);

        var command = @event.ToCommand<RemoveSeriesUsage>(this);
        command.AggregateId = @event.FieldListId;
        command.IsValidated = true;
        // The command is addressed to the field list by AggregateId, while SeriesId names which
        // usage entry to remove.
        command.SeriesId = @event.SeriesId;
        command.VersionNumber = fieldListVersion;
        await _removeSeriesUsage.HandleAsync(command).ConfigureAwait(false);
    }

    /// <summary>
    /// Not async: it returns the command handler's task directly, or a completed task during a
    /// restore.
    /// </summary>
    private Task HandleAsync(SeriesCreated @event)
    {
        if (RestoreRunning)
            return Task.CompletedTask;
        var command = @event.ToCommand<AddSeriesUsage>(this);

        command.AggregateId = @event.Series.FieldListId;
        // Concurrency is ignored here, so unlike the deletion path no field list version is looked
        // up or set.
        command.IgnoreConcurrency = true;
        command.SeriesId = @event.SeriesId;
        // The usage is recorded against the field id of the series' Y axis.
        command.AxisFieldId = @event.Series.YAxis.FieldId;
        command.IsValidated = true;

        return _addSeriesUsage.HandleAsync(command);
    }
}
