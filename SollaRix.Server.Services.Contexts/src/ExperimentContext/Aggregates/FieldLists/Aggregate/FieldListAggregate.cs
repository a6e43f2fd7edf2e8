/*
 * Enforces the rules for a field list and its fields, and rebuilds that list's state from stored
 * events. Incoming commands go to Process overloads, which check the current snapshot, record
 * validation failures and append an event only when valid. Events go to Hydrate overloads, which
 * apply their change to the snapshot: fields with their names, units, value types and
 * string-to-integer mappings, plus the series/axis-field pairs that use the list. The private
 * constructor must register every processor and hydrator before either public constructor replays
 * history or validates a creation command. Validation failures accumulate, and most handlers
 * return after the first failing group of checks.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Events;
using FluentValidation.Results;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate;

public class FieldListAggregate : AggregateBase
{
    /// <summary>
    /// Current state rebuilt by the hydrators; every Process overload validates against it.
    /// </summary>
    private FieldListSnaphot _snapshot;

    /// <summary>
    /// Both public constructors chain here, so all handlers are registered before any event is
    /// replayed or added.
    /// </summary>
    private FieldListAggregate(ILogger logger) : base(logger)
    {
        _snapshot = CreateSnapshot<FieldListSnaphot>();

        RegisterProcessor<RenameFieldList>(Process);
        RegisterProcessor<DeleteFieldList>(Process);
        RegisterProcessor<CreateField>(Process);
        RegisterProcessor<RenameField>(Process);
        RegisterProcessor<ChangeFieldUnit>(Process);
        RegisterProcessor<DeleteField>(Process);
        RegisterProcessor<AddSeriesUsage>(Process);
        RegisterProcessor<RemoveSeriesUsage>(Process);
        RegisterProcessor<ChangeFieldListType>(Process);
        RegisterProcessor<ChangeFieldValueType>(Process);
        RegisterProcessor<AddStringFieldMapper>(Process);
        RegisterProcessor<ChangeStringFieldMapper>(Process);
        RegisterProcessor<CompleteFieldList>(Process);

        RegisterHydrator<FieldListCreated>(Hydrate);
        RegisterHydrator<FieldCreated>(Hydrate);
        RegisterHydrator<FieldRenamed>(Hydrate);
        RegisterHydrator<FieldUnitChanged>(Hydrate);
        RegisterHydrator<FieldDeleted>(Hydrate);
        RegisterHydrator<SeriesUsageAdded>(Hydrate);
        RegisterHydrator<SeriesUsageRemoved>(Hydrate);
        RegisterHydrator<StringFieldMapperAdded>(Hydrate);
        RegisterHydrator<StringFieldMapperChanged>(Hydrate);
        RegisterHydrator<FieldValueTypeChanged>(Hydrate);
        RegisterHydrator<FieldListCompleted>(Hydrate);
    }

    /// <summary>
    /// Restores an existing list by replaying its stored events through the registered hydrators.
    /// </summary>
    public FieldListAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
    {
        HydrateWith(events);
    }

    /// <summary>
    /// Creates a new list; no event is added if the command's own validations or any field check
    /// fail.
    /// </summary>
    public FieldListAggregate(CreateFieldList command, ILogger logger) : this(logger)
    {
        AddCommandValidations(command);
        if (!IsValid)
            return;

        // Each field is compared only with fields already in the snapshot, not with the other
        // fields of this command, and the loop stops at the first failing field.
        foreach (var field in command.Fields)
        {
            ValidateCreateField(field.FieldId, field.Name, field.Unit);

            if (!IsValid)
                return;
        }

        var @event = ToEvent<FieldListCreated>(command);

        @event.Name = command.Name;
        // A list type that is not given defaults to an output field list.
        @event.FieldListType = command.FieldListType ?? FieldListTypeEnum.Output;
        @event.IsComposerRelated = command.IsComposerRelated;
        @event.CanPublishLiveVoltageCurrentData = command.CanPublishLiveVoltageCurrentData;
        @event.CanPublishLiveConnectionMatrixData = command.CanPublishLiveConnectionMatrixData;
        @event.Fields = command.Fields;

        AddEvent(@event);
    }

    public override ISnapshot Snapshot 
    { 
        get => _snapshot;
        // The cast throws if a snapshot of another type is assigned.
        protected set => _snapshot = (FieldListSnaphot) value; 
    }

    private void Process(ChangeFieldListType command)
    {
        var @event = ToEvent<FieldListTypeChanged>(command);
        @event.FieldListType = command.FieldListType ?? FieldListTypeEnum.Output;

        AddEvent(@event);
    }

    /// <summary>
    /// Adding the same series/axis-field pair twice adds no event but still marks the command
    /// successful, so repeats are harmless.
    /// </summary>
    private void Process(AddSeriesUsage command)
    {
        if (_snapshot.SeriesAxisFieldInfoList.Any(item => item.SeriesId == command.SeriesId && item.AxisFieldId == command.AxisFieldId))
        {
            ForceSuccessful = true;
            return;
        }
        // IsValid here reflects only failures recorded earlier, because this handler adds none of
        // its own.
        if (!IsValid)
            return;

        var @event = ToEvent<SeriesUsageAdded>(command);

        @event.SeriesId = command.SeriesId;
        @event.AxisFieldId = command.AxisFieldId;
        AddEvent(@event);
    }

    /// <summary>
    /// Fails when no usage entry has this series id, whatever its axis field.
    /// </summary>
    private void Process(RemoveSeriesUsage command)
    {
        if (_snapshot.SeriesAxisFieldInfoList.All(item => item.SeriesId != command.SeriesId))
            AddValidationFailure(new ValidationFailure("SeriesId", "SeriesId does not exists")
            {
                ErrorCode = "FieldListAggregate_4"
            });

        if (!IsValid)
            return;

        var @event = ToEvent<SeriesUsageRemoved>(command);

        @event.SeriesId = command.SeriesId;
        // Replaying this event removes every entry with the series id, so a series used with
        // several axis fields is removed in one step.
        AddEvent(@event);
    }

    private void Process(RenameFieldList command)
    {
        var @event = ToEvent<FieldListRenamed>(command);

        @event.Name = command.Name;
        AddEvent(@event);
    }

    /// <summary>
    /// A list cannot be deleted while any series usage is registered.
    /// </summary>
    private void Process(DeleteFieldList command)
    {
        CheckIfUsageRegistered();
        if (!IsValid)
            return;

        var @event = ToEvent<FieldListDeleted>(command);

        AddEvent(@event);
    }

    private void Process(CreateField command)
    {
        // Adding a field is blocked while the list is in use, checked before the id and name/unit
        // checks so only that failure is reported.
        CheckIfUsageRegistered();
        if (!IsValid)
            return;

        ValidateCreateField(command.FieldId, command.Name, command.Unit);
        if (!IsValid)
            return;

        var @event = ToEvent<FieldCreated>(command);

        @event.FieldId = command.FieldId;
        @event.Name = command.Name;
        @event.Unit = command.Unit;
        // A value type that is not given defaults to decimal.
        @event.FieldType = command.FieldType ?? FieldType.Decimal;
        AddEvent(@event);
    }
    /// <summary>
    /// A field that is the axis field of a registered series cannot change its value type; only
    /// then is the field's existence checked.
    /// </summary>
    private void Process(ChangeFieldValueType command)
    {
        CheckFieldIdUsedInSeries(command.FieldId);
        if (!IsValid)
            return;

        CheckIfFieldExists(command);
        if (!IsValid)
            return;

        var @event = ToEvent<FieldValueTypeChanged>(command);

        @event.FieldId = command.FieldId;
        @event.Type = command.FieldType ?? FieldType.Decimal;
        AddEvent(@event);
    }

    private void Process(AddStringFieldMapper command)
    {
        // A missing field adds a failure but does not stop here; the lookup below is null-safe, so
        // both problems surface together.
        CheckIfFieldExists(command);
        var entity = _snapshot.Fields.SingleOrDefault(item => item.FieldId == command.FieldId);
        // Each string value may be mapped only once per field; changing an existing mapping goes
        // through ChangeStringFieldMapper.
        if (entity != null && entity.StringIntegerMapping.ContainsKey(command.StringValue))
                AddValidationFailure(new ValidationFailure("FieldId", "Mapping already exists")
                {
                    ErrorCode = "FieldListAggregate_66"
                });
        if (!IsValid)
            return;

        var @event = ToEvent<StringFieldMapperAdded>(command);

        @event.FieldId = command.FieldId;
        @event.IntegerValue = command.IntegerValue;
        @event.StringValue = command.StringValue;
        AddEvent(@event);
    }

    private void Process(ChangeStringFieldMapper command)
    {
        CheckIfFieldExists(command);
        var entity = _snapshot.Fields.SingleOrDefault(item => item.FieldId == command.FieldId);
        // Yields a second failure next to the one from CheckIfFieldExists when the field is
        // missing; it does not check whether the string is already mapped.
        if (entity == null) 
                AddValidationFailure(new ValidationFailure("FieldId", "Mapping does not exists")
                {
                    ErrorCode = "FieldListAggregate_67"
                });
        if (!IsValid)
            return;

        var @event = ToEvent<StringFieldMapperChanged>(command);

        @event.FieldId = command.FieldId;
        @event.IntegerValue = command.IntegerValue;
        @event.StringValue = command.StringValue;
        AddEvent(@event);
    }

    
    private void Process(RenameField command)
    {
        CheckIfUsageRegistered();
        if (!IsValid)
            return;

        CheckIfFieldExists(command);
        // Keeps name/unit pairs unique: with A = "Voltage"/"V" and B = "Current"/"V", renaming B
        // to "Voltage" fails because A already has that pair, while renaming B to its own name
        // passes since B itself is excluded.
        var exitingItem = _snapshot.Fields.SingleOrDefault(item => item.FieldId == command.FieldId);
        if(_snapshot.Fields.Any(item => exitingItem != null && item.Name == command.Name && item.Unit == exitingItem.Unit && item.FieldId != command.FieldId))
            AddValidationFailure(new ValidationFailure("FieldId", "Name/Unit Combination already exists")
            {
                ErrorCode = "FieldListAggregate_3"
            });

        if (!IsValid)
            return;

        var @event = ToEvent<FieldRenamed>(command);

        @event.FieldId = command.FieldId;
        @event.Name = command.Name;
        AddEvent(@event);
    }

    private void Process(ChangeFieldUnit command)
    {
        CheckIfUsageRegistered();
        if (!IsValid)
            return;

        CheckIfFieldExists(command);
        var exitingItem = _snapshot.Fields.SingleOrDefault(item => item.FieldId == command.FieldId);
        // Same uniqueness rule seen from the unit side: the field keeps its name, and no other
        // field may already have that name with the new unit.
        if(_snapshot.Fields.Any(item => exitingItem != null && item.Name == exitingItem.Name && item.Unit == command.Unit && item.FieldId != command.FieldId))
            AddValidationFailure(new ValidationFailure("FieldId", "Name/Unit Combination already exists")
            {
                ErrorCode = "FieldListAggregate_3"
            });

        if (!IsValid)
            return;

        var @event = ToEvent<FieldUnitChanged>(command);

        @event.FieldId = command.FieldId;
        @event.Unit = command.Unit;
        AddEvent(@event);
    }

    private void Process(DeleteField command)
    {
        // Deleting a field used as a series axis field is refused before its existence is checked.
        CheckFieldIdUsedInSeries(command.FieldId);
        if (!IsValid)
            return;

        CheckIfFieldExists(command);
        if (!IsValid)
            return;

        var @event = ToEvent<FieldDeleted>(command);

        @event.FieldId = command.FieldId;
        AddEvent(@event);
    }
    /// <summary>
    /// Always emits the completion event; it has no preconditions.
    /// </summary>
    private void Process(CompleteFieldList command)
    {
        Logger.LogTrace("Currently no validation is needed when CompleteFieldList is processed.");
        var @event = ToEvent<FieldListCompleted>(command);
        AddEvent(@event);
    }

    /// <summary>
    /// Records both failures when both apply; the caller decides whether to stop.
    /// </summary>
    private void ValidateCreateField(Guid fieldId, string name, string unit)
    {
        if (_snapshot.Fields.Any(item => item.FieldId == fieldId))
            AddValidationFailure(new ValidationFailure("fieldId", "Id already exists")
            {
                ErrorCode = "FieldListAggregate_1"
            });

        // Name and unit are compared together, so one name may repeat with different units.
        if(_snapshot.Fields.Any( item => item.Name == name && item.Unit == unit))
            AddValidationFailure(new ValidationFailure("fieldId", "Name/Unit Combination already exists")
            {
                ErrorCode = "FieldListAggregate_2"
            });
    }

    /// <summary>
    /// Loads the initial fields carried by the creation event; any list-level values on that event
    /// are not put into the snapshot here.
    /// </summary>
    private void Hydrate(FieldListCreated @event)
    {
        foreach (var field in @event.Fields)
        {
            _snapshot.Fields.Add(new FieldEntity(field.FieldId)
            {
                Name = field.Name, 
                Unit = field.Unit,
                Type = field.FieldType
            });
        }
    }
    private void Hydrate(SeriesUsageAdded @event)
    {
        _snapshot.SeriesAxisFieldInfoList.Add(new SeriesAxisFieldInfo{ SeriesId = @event.SeriesId, AxisFieldId = @event.AxisFieldId});
    }
    private void Hydrate(SeriesUsageRemoved @event)
    {
        _snapshot.SeriesAxisFieldInfoList.RemoveAll(item => item.SeriesId == @event.SeriesId);
    }

    private void Hydrate(FieldCreated @event)
    {
        _snapshot.Fields.Add(new FieldEntity(@event.FieldId)
        {
            Name = @event.Name, 
            Unit = @event.Unit, 
            Type = @event.FieldType
        });
    }
    /// <summary>
    /// Single throws unless exactly one field has the id, so replay relies on events that passed
    /// CheckIfFieldExists.
    /// </summary>
    private void Hydrate(FieldDeleted @event)
    {
        var item = _snapshot.Fields.Single(field => field.FieldId == @event.FieldId);
        _snapshot.Fields.Remove(item);
    }

    private void Hydrate(FieldUnitChanged @event)
    {
        _snapshot.Fields.Single(field => field.FieldId == @event.FieldId).Unit = @event.Unit;
    }

    private void Hydrate(FieldRenamed @event)
    {
        _snapshot.Fields.Single(field => field.FieldId == @event.FieldId).Name = @event.Name;
    }

    private void Hydrate(StringFieldMapperAdded @event)
    {
        // Adds a new key to the field's mapping; AddStringFieldMapper rejects keys already
        // present.
        _snapshot.Fields.Single(field => field.FieldId == @event.FieldId).StringIntegerMapping.Add(@event.StringValue, @event.IntegerValue);
    }

    private void Hydrate(StringFieldMapperChanged @event)
    {
        // Writes through the indexer rather than Add, so the same replay path serves a changed
        // mapping.
        _snapshot.Fields.Single(field => field.FieldId == @event.FieldId).StringIntegerMapping[@event.StringValue]=@event.IntegerValue;
    }

    private void Hydrate(FieldValueTypeChanged @event)
    {
        _snapshot.Fields.Single(field => field.FieldId == @event.FieldId).Type=@event.Type;
    }

    /// <summary>
    /// Changes no snapshot state; it only has to be registered so this event can be replayed.
    /// </summary>
    private void Hydrate(FieldListCompleted @event)
    {
    }

    /// <summary>
    /// Works for any command exposing a FieldId, so one existence check serves every field-level
    /// handler.
    /// </summary>
    private void CheckIfFieldExists<T>(T command) where   T: Validators.Components.IFieldId
    {
        if(_snapshot.Fields.All(item => item.FieldId != command.FieldId))
            AddValidationFailure(new ValidationFailure("FieldId", "Id does not exists")
            {
                ErrorCode = "FieldListAggregate_2"
            });
    }

    /// <summary>
    /// Any registered usage at all blocks the change, even one that does not involve the affected
    /// field.
    /// </summary>
    private void CheckIfUsageRegistered()
    {
        if(_snapshot.SeriesAxisFieldInfoList.Any())
            AddValidationFailure(new ValidationFailure("command", "Fieldlist is used in Graph. Change not possible.")
            {
                ErrorCode = "FieldListAggregate_6"
            });
    }

    /// <summary>
    /// Narrower than CheckIfUsageRegistered: only a usage whose axis field is this field blocks the
    /// change.
    /// </summary>
    private void CheckFieldIdUsedInSeries(Guid fieldId)
    {
        if(_snapshot.SeriesAxisFieldInfoList.Any(item => item.AxisFieldId == fieldId))
            AddValidationFailure(new ValidationFailure("command", "Field Id is used in default Series. Change not possible.")
            {
                ErrorCode = "FieldListAggregate_7"
            });
    }
}
