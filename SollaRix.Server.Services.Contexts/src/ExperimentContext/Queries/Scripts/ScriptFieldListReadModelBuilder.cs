/*
 * Builds and maintains a script-facing read model of field lists by applying field-list aggregate
 * events delivered through a catch-up subscription. The constructor registers the builder's
 * position repository and projection settings with the base class, then wires one handler per
 * event type. A creation event builds a new ScriptFieldList together with its fields. Every other
 * handler, apart from deletion, loads the single stored list whose ResponseId equals the event's
 * AggregateId, edits it in place, stamps the event's version number and upserts the whole list.
 * All field types pass through one shared mapping that rejects unknown values, and every later
 * event assumes the creation event for its list was already applied.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Scripts;

public class ScriptFieldListReadModelBuilder : CatchupReadModelBuilderBase
{
    private readonly IReadModelReader<ScriptFieldList> _fieldListReader;
    private readonly IReadModelWriter<ScriptFieldList> _fieldListWriter;

    public ScriptFieldListReadModelBuilder(ILogger<ScriptFieldListReadModelBuilder> logger,
        IReadModelReader<ScriptFieldList> fieldListReader,
        IReadModelWriter<ScriptFieldList> fieldListWriter,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<ScriptFieldListReadModelBuilder> fieldListAggregatePosition,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        RestorePriority = 40;
        _fieldListReader = fieldListReader;
        _fieldListWriter = fieldListWriter;
        // The projection settings tie this builder to FieldListAggregate events. The position
        // repository is typed to this builder, so its catch-up position is kept apart from other
        // builders.
        Register<ScriptFieldListReadModelBuilder>(fieldListAggregatePosition, new ProjectionSettings(typeof(FieldListAggregate), typeof(ScriptFieldListReadModelBuilder)));
        subscription.RegisterEventHandler<FieldListCreated>(HandleAsync);
        subscription.RegisterEventHandler<FieldListDeleted>(HandleAsync);
        subscription.RegisterEventHandler<FieldListRenamed>(HandleAsync);
        subscription.RegisterEventHandler<FieldListTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<FieldCreated>(HandleAsync);
        subscription.RegisterEventHandler<FieldRenamed>(HandleAsync);
        subscription.RegisterEventHandler<FieldUnitChanged>(HandleAsync);
        subscription.RegisterEventHandler<FieldValueTypeChanged>(HandleAsync);
        subscription.RegisterEventHandler<FieldDeleted>(HandleAsync);
    }

    /// <summary>
    /// Any type other than Input maps to Output. A list created with no fields is still stored, and
    /// its version comes from the constructor argument.
    /// </summary>
    private Task HandleAsync(FieldListCreated @event)
    {
        var fieldList = new ScriptFieldList(
            @event.AggregateId,
            @event.VersionNumber,
            @event.Name,
            @event.FieldListType == FieldListTypeEnum.Input
                ? ScriptFieldListType.Input
                : ScriptFieldListType.Output);

        foreach (var field in @event.Fields)
        {
            // Each field's type goes through ToScriptFieldType. An unknown type throws before
            // UpsertAsync runs, so nothing is stored for that event.
            fieldList.Fields.Add(
                new ScriptField(
                    field.FieldId,
                    field.Name,
                    field.Unit,
                    ToScriptFieldType(field.FieldType)));
            fieldList.VersionNumber = @event.VersionNumber;
        }

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListTypeChanged @event)
    {
        var fieldListType = @event.FieldListType == FieldListTypeEnum.Input
                ? ScriptFieldListType.Input
                : ScriptFieldListType.Output;

        // Single throws InvalidOperationException when no stored list matches, or when more than
        // one does. Because this method is not async, the exception reaches the subscription
        // directly rather than as a faulted task. The same applies to every lookup below.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The same Input-or-Output rule as creation applies here. For example, any non-Input value
        // sets Output.
        fieldList.ScriptFieldListType = fieldListType;
        fieldList.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListRenamed @event)
    {
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        fieldList.Name = @event.Name;
        fieldList.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldListDeleted @event)
    {
        // The list is removed outright, so its version number is not updated. Any later event for
        // this aggregate would then fail its lookup.
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        return _fieldListWriter.DeleteAsync(fieldList);
    }

    private Task HandleAsync(FieldCreated @event)
    {
        // The type is converted before the store is read, so an unsupported type fails without
        // touching the read model.
        var fieldType = ToScriptFieldType(@event.FieldType);
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // Nothing checks for an existing FieldId. If the same field were created twice, later
        // Single lookups on that field would throw.
        fieldList.Fields.Add(new ScriptField(@event.FieldId, @event.Name, @event.Unit, fieldType));
        fieldList.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldDeleted @event)
    {
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);
        // The field must exist exactly once in the list. Otherwise Single throws and the list is
        // not written.
        var scriptField = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
        fieldList.Fields.Remove(scriptField);
        fieldList.VersionNumber = @event.VersionNumber;

        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldUnitChanged @event)
    {
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var scriptField = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
        // The field is changed in place inside the loaded list. Upserting the list is what
        // persists the change.
        scriptField.Unit = @event.Unit;

        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldRenamed @event)
    {
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var scriptField = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
        scriptField.Name = @event.Name;

        // Every field-level change also advances the list's version to that of the event. This
        // keeps the stored version in step with the last event applied.
        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    private Task HandleAsync(FieldValueTypeChanged @event)
    {
        var fieldType = ToScriptFieldType(@event.Type);
        var fieldList = _fieldListReader.Get().Single(item => item.ResponseId == @event.AggregateId);

        var scriptField = fieldList.Fields.Single(item => item.FieldId == @event.FieldId);
        scriptField.FieldType = fieldType;

        fieldList.VersionNumber = @event.VersionNumber;
        return _fieldListWriter.UpsertAsync(fieldList);
    }

    /// <summary>
    /// The mapping is one-to-one for Text, Integer, Decimal and Timespan. Any other enum value,
    /// including an undefined cast, throws ArgumentOutOfRangeException carrying the offending
    /// value.
    /// </summary>
    private ScriptFieldType ToScriptFieldType(SollaRix.Server.Contract.Notification.Graph.FieldType fieldType)
    {
        return fieldType switch
        {
            SollaRix.Server.Contract.Notification.Graph.FieldType.Text => ScriptFieldType.Text,
            SollaRix.Server.Contract.Notification.Graph.FieldType.Integer => ScriptFieldType.Integer,
            SollaRix.Server.Contract.Notification.Graph.FieldType.Decimal => ScriptFieldType.Decimal,
            SollaRix.Server.Contract.Notification.Graph.FieldType.Timespan => ScriptFieldType.Timespan,
            _ => throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null)
        };
    }
}
