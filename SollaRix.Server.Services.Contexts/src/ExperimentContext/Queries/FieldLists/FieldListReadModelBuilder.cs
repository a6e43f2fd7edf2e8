/*
 * Keeps the FieldList read model in step with the field list event stream. The constructor
 * registers the builder's position against FieldListAggregate and subscribes one private
 * HandleAsync overload per event type. Creation builds a fresh model and deletion removes it.
 * Every other handler loads the existing model by aggregate id, changes the list or one of its
 * fields, copies the event's version number onto the model and upserts it. Each lookup uses
 * Single, so these handlers rely on the creation event for the same aggregate having been
 * projected first.
 */
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.FieldLists
{
    public class FieldListReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly IReadModelReader<FieldList> _reader;
        private readonly IReadModelWriter<FieldList> _writer;

        public FieldListReadModelBuilder(ILogger<FieldListReadModelBuilder> logger, IReadModelReader<FieldList> reader, IReadModelWriter<FieldList> writer,
            ICatchupSubscriptionHandler subscription, IAggregatePositionRepository<FieldListReadModelBuilder> aggregatePositionRepository, IMediator mediator) : base(subscription, logger, mediator)
        {
            RestorePriority = 40;
            _reader = reader;
            _writer = writer;
            // Ties this projection's stored subscription position to the field list aggregate
            // type, using the position repository keyed by this builder type.
            Register(aggregatePositionRepository, new ProjectionSettings(typeof(Aggregates.FieldLists.Aggregate.FieldListAggregate), typeof(FieldListReadModelBuilder)));

            // Each event type is routed to the matching HandleAsync overload by its generic type
            // argument; event types not registered here are not projected by this builder.
            subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
            subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldListTypeChanged>(HandleAsync);

            subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
            subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
            subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
            subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);

            subscription.RegisterEventHandler<StringFieldMapperAdded>(HandleAsync);
            subscription.RegisterEventHandler<StringFieldMapperChanged>(HandleAsync);
        }

        private Task HandleAsync(FieldListTypeChanged @event)
        {
            // Single throws when no read model, or more than one, has this aggregate id, so a type
            // change arriving before creation fails the handler.
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            readModel.FielListType = @event.FieldListType;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        /// <summary>
        /// Builds the whole read model, including its initial fields, from the creation event
        /// alone; nothing is read from the store first.
        /// </summary>
        private Task HandleAsync(FieldListCreated @event)
        {
            var readModel = new FieldList(@event.AggregateId, @event.VersionNumber, @event.Name, @event.IsComposerRelated, @event.CanPublishLiveVoltageCurrentData,
                @event.CanPublishLiveConnectionMatrixData, @event.FieldListType);

            foreach (var field in @event.Fields)
            {
                readModel.Fields.Add(new Contract.Contexts.ExperimentContext.Aggregate.FieldList.Field(field.FieldId, field.Name, field.Unit, field.FieldType));
                // This is set on each pass; with no fields, the version comes only from the
                // constructor argument.
                readModel.VersionNumber = @event.VersionNumber;
            }

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(FieldListRenamed @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            readModel.Name = @event.Name;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(FieldListDeleted @event)
        {
            // Removes the model itself; unlike the other handlers, no version number is recorded.
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            return _writer.DeleteAsync(readModel);
        }

        private Task HandleAsync(FieldCreated @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            // New fields are appended at the end of the list, after any fields that came with the
            // creation event.
            readModel.Fields.Add(new Contract.Contexts.ExperimentContext.Aggregate.FieldList.Field(@event.FieldId, @event.Name, @event.Unit, @event.FieldType));
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(FieldDeleted @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Single throws if the field id is missing or appears twice, so the remove and the
            // upsert are never reached.
            var field = readModel.Fields.Single(item => item.FieldId == @event.FieldId);
            readModel.Fields.Remove(field);
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(FieldUnitChanged @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            readModel.Fields.Single(item => item.FieldId == @event.FieldId).Unit = @event.Unit;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }


        private Task HandleAsync(FieldRenamed @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Only the matched field's name changes; the list name and the other fields stay as
            // they were.
            readModel.Fields.Single(item => item.FieldId == @event.FieldId).Name = @event.Name;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(FieldValueTypeChanged @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            readModel.Fields.Single(item => item.FieldId == @event.FieldId).FieldType = @event.Type;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(StringFieldMapperAdded @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Adds a new pair keyed by the string value to the field's mapping; the changed
            // handler below assigns through the same key instead of adding.
            readModel.Fields.Single(item => item.FieldId == @event.FieldId).StringIntegerMapping.Add(@event.StringValue, @event.IntegerValue);
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }

        private Task HandleAsync(StringFieldMapperChanged @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);
            // Indexer assignment replaces the integer stored for this string value.
            readModel.Fields.Single(item => item.FieldId == @event.FieldId).StringIntegerMapping[@event.StringValue] = @event.IntegerValue;
            readModel.VersionNumber = @event.VersionNumber;

            return _writer.UpsertAsync(readModel);
        }
    }
}
