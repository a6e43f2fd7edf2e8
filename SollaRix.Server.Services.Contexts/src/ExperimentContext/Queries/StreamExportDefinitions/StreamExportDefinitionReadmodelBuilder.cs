/*
 * Keeps the stream export definition read model in step with the events of
 * StreamExportDefinitionAggregate through a catch-up subscription. The constructor registers the
 * projection position, a callback for events without a handler, and one handler per event type.
 * Creation inserts a row. Every later handler looks up the row by the event's aggregate id,
 * changes it and writes it back. Deletion removes the row.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.StreamExportDefinitions;

public class StreamExportDefinitionReadmodelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<StreamExportDefinition> _reader;
    private readonly IReadModelWriter<StreamExportDefinition> _writer;

    public StreamExportDefinitionReadmodelBuilder(IReadModelReader<StreamExportDefinition> reader,
                                                  IReadModelWriter<StreamExportDefinition> writer,
                                                  IAggregatePositionRepository<StreamExportDefinitionReadmodelBuilder> position,
                                                  ICatchupSubscriptionHandler subscription,
                                                  ILogger<StreamExportDefinitionReadmodelBuilder> logger,
                                                  IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _reader = reader;
        _writer = writer;
        // The projection is registered under the aggregate type and this builder type, with the
        // position repository this builder uses.
        Register(position,
                       new ProjectionSettings(typeof(StreamExportDefinitionAggregate), typeof(StreamExportDefinitionReadmodelBuilder)));


        // Events with no registered handler still go to WriteVersionNumberAsync, together with the
        // reader, the writer and a predicate that picks the row whose ResponseId equals the
        // event's aggregate id.
        subscription.NotProcessedCallback = @event => WriteVersionNumberAsync(@event, reader, writer, item => item.ResponseId == @event.AggregateId);

        // Each registration binds one event type to the matching private HandleAsync overload,
        // chosen by its parameter type.
        subscription.RegisterEventHandler<StreamExportDefinitionCreated>(HandleAsync);
        subscription.RegisterEventHandler<StreamExportDefinitionDeleted>(HandleAsync);
        subscription.RegisterEventHandler<StreamExportDefinitionRenamed>(HandleAsync);
        subscription.RegisterEventHandler<ExportDestinationTemplateChanged>(HandleAsync);
        subscription.RegisterEventHandler<AutoExportStreamActivated>(HandleAsync);
        subscription.RegisterEventHandler<AutoExportStreamDeactivated>(HandleAsync);

    }

    private Task HandleAsync(AutoExportStreamDeactivated @event)
    {
        // Single throws if no row or more than one row has this id. So the Created event for the
        // aggregate must have been projected before this handler runs.
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.IsAutoExportActive = false;
        // Each update handler copies the event's version number onto the row, so the row records
        // the last event applied to it.
        item.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(item);
    }


    private Task HandleAsync(AutoExportStreamActivated @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.IsAutoExportActive = true;
        item.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(item);
    }

    private Task HandleAsync(ExportDestinationTemplateChanged @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.DestinationTemplate = @event.DestinationTemplate;
        // The destination template and its serialisation setting change together from one event.
        item.ExportSerialisation = @event.ExportSerialisation;
        item.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(item);
    }

    private Task HandleAsync(StreamExportDefinitionRenamed @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        item.ExportName = @event.ExportName;
        item.VersionNumber = @event.VersionNumber;
        return _writer.UpsertAsync(item);
    }

    private Task HandleAsync(StreamExportDefinitionDeleted @event)
    {
        var item = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Deletion fetches the row first, and Single throws if it is already gone.
        return _writer.DeleteAsync(item);
    }

    /// <summary>
    /// Creation always upserts a new row built from the aggregate id, the event's version number
    /// and the export name, without reading the model first.
    /// </summary>
    private Task HandleAsync(StreamExportDefinitionCreated @event) => _writer.UpsertAsync(new StreamExportDefinition(@event.AggregateId, @event.VersionNumber, @event.ExportName));
}
