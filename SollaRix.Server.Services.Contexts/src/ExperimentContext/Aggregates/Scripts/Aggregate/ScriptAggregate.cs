/*
 * Keeps the state of one script as a stream of events and turns script commands into new events.
 * The private constructor maps each command type to a Process method and each event type to a
 * Hydrate method. A command handler checks the private snapshot, records validation failures, and
 * adds an event only when the aggregate is still valid. The Hydrate methods copy event data into
 * the snapshot, so later commands can check write protection, linked field lists, the graph column
 * and the composer flag. The two public constructors either replay past events or validate a
 * CreateScript command into a first event.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Events;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Scripts.Aggregate
{
    public class ScriptAggregate : AggregateBase
    {
        /// <summary>
        /// Holds only the state that the Hydrate methods write: body, hash, protection, composer
        /// flag, field list ids, script type and graph column.
        /// </summary>
        private ScriptSnapshot _snapshot;

        /// <summary>
        /// Every public constructor chains here, so the processor and hydrator maps and the empty
        /// snapshot exist before any event is replayed or added. A command or event type without a
        /// registration here has no handler in this class.
        /// </summary>
        private ScriptAggregate(ILogger logger) : base(logger)
        {
            _snapshot = CreateSnapshot<ScriptSnapshot>();

            RegisterProcessor<RenameScript>(Process);
            RegisterProcessor<ChangeScriptBody>(Process);
            RegisterProcessor<ChangeCustomScriptFinish>(Process);
            RegisterProcessor<ChangeScriptDescription>(Process);
            RegisterProcessor<AddFieldList>(Process);
            RegisterProcessor<RemoveFieldList>(Process);
            RegisterProcessor<DeleteScript>(Process);
            RegisterProcessor<DisableWriteProtection>(Process);
            RegisterProcessor<EnableWriteProtection>(Process);
            RegisterProcessor<SetAsDefaultScriptForComposer>(Process);
            RegisterProcessor<AddGraphColumn>(Process);
            RegisterProcessor<RemoveGraphColumn>(Process);
            RegisterProcessor<ScriptCopyAsyncFinish>(Process);
            RegisterProcessor<DuplicateScriptFinish>(Process);

            RegisterHydrator<GraphColumnAdded>(Hydrate);
            RegisterHydrator<GraphColumnRemoved>(Hydrate);
            RegisterHydrator<ScriptCreated>(Hydrate);
            RegisterHydrator<ScriptBodyChanged>(Hydrate);
            RegisterHydrator<FieldListAdded>(Hydrate);
            RegisterHydrator<FieldListRemoved>(Hydrate);
            RegisterHydrator<WriteProtectionEnabled>(Hydrate);
            RegisterHydrator<WriteProtectionDisabled>(Hydrate);
            RegisterHydrator<ScriptDeleted>(Hydrate);
        }

        /// <summary>
        /// Rebuilds current state by replaying stored events through the registered hydrators. The
        /// events are expected in their stored order, because later events such as FieldListRemoved
        /// undo earlier ones.
        /// </summary>
        public ScriptAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// If command validation records any failure, construction ends with no ScriptCreated
        /// event, and callers must check IsValid.
        /// </summary>
        public ScriptAggregate(CreateScript command, ILogger logger) : this(logger)
        {
            AddCommandValidations(command);

            if (!IsValid) { return; }

            var @event = ToEvent<ScriptCreated>(command);
            @event.Name = command.Name;
            @event.Description = command.Description;
            @event.ScriptType = command.ScriptType;

            AddEvent(@event);
        }

        /// <summary>
        /// The setter casts, so assigning a snapshot of another type throws InvalidCastException.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get => _snapshot;
            protected set => _snapshot = (ScriptSnapshot)value;
        }

        private void Process(RenameScript command)
        {
            var @event = ToEvent<ScriptRenamed>(command);
            @event.Name = command.Name;

            AddEvent(@event);
        }

        private void Process(ChangeScriptBody command)
        {
            // Both checks run before IsValid is read, so a protected script with a mismatched hash
            // reports both failures at once.
            if (_snapshot.IsProtected)
            {
                AddValidationFailure(new ValidationFailure("command", "Script is Write-Protected")
                { ErrorCode = "ScriptAggregate_1" });
            }

            // The body arrives compressed as ushort values and the hash is checked against the
            // uncompressed text, so a body that was changed in transit is rejected.
            string uncompressedScript = command.Body.UnCompressScript();

            if (uncompressedScript.CalculateScriptHash() != command.Hash)
            {
                AddValidationFailure(new ValidationFailure("command", "Script hash mismatch") { ErrorCode = "ScriptAggregate_8" });
            }


            if (!IsValid) { return; }

            var @event = ToEvent<ScriptBodyChanged>(command);

            @event.Body = command.Body;
            @event.Hash = command.Hash;
            // The flag is true only when all four section markers are present. For example, a
            // script with both configuration markers but no weight markers is not a composer
            // script.
            @event.IsComposerScript = uncompressedScript.Contains("-- configuration section --")
                                           && uncompressedScript.Contains("-- end of configuration section --")
                                           && uncompressedScript.Contains("-- weight section --")
                                           && uncompressedScript.Contains("-- end of weight section --");
            // The type comes from the snapshot that ScriptCreated filled, not from the command, so
            // a body change cannot alter the type.
            @event.ScriptType = _snapshot.ScriptType;
            @event.ComposerId = command.ComposerId;

            AddEvent(@event);
        }

        private void Process(ChangeCustomScriptFinish command)
        {
            var @event = ToEvent<ChangeCustomScriptFinished>(command);

            AddEvent(@event);
        }

        private void Process(ChangeScriptDescription command)
        {
            var @event = ToEvent<ScriptDescriptionChanged>(command);
            @event.Description = command.Description;

            AddEvent(@event);
        }

        private void Process(AddFieldList command)
        {
            // Linking an id that is already present fails with code ScriptAggregate_2, so the list
            // never gains a duplicate through this path.
            if (_snapshot.FieldListIds.Any(item => item == command.FileListId))
            {
                AddValidationFailure(new ValidationFailure("command", $"FileList with Id {command.FileListId} already Connected")
                    { ErrorCode = "ScriptAggregate_2" });
            }

            if (!IsValid) return;

            var @event = ToEvent<FieldListAdded>(command);
            @event.FileListId = command.FileListId;

            AddEvent(@event);
        }

        private void Process(RemoveFieldList command)
        {
            // All returns true on an empty list, so removing anything from a script with no linked
            // lists fails with ScriptAggregate_3.
            if (_snapshot.FieldListIds.All(item => item != command.FileListId))
            {
                AddValidationFailure(new ValidationFailure("command", $"No FileList with Id {command.FileListId} found")
                    { ErrorCode = "ScriptAggregate_3" });
            }

            if (!IsValid) { return; }

            var @event = ToEvent<FieldListRemoved>(command);
            @event.FileListId = command.FileListId;

            AddEvent(@event);
        }

        private void Process(DeleteScript command)
        {
            // Protected scripts cannot be deleted; protection must be disabled first through
            // DisableWriteProtection.
            if (_snapshot.IsProtected)
            {
                AddValidationFailure(new ValidationFailure("command", "Script is Write-Protected")
                    { ErrorCode = "ScriptAggregate_4" });
            }

            if (!IsValid) { return; }

            var @event = ToEvent<ScriptDeleted>(command);

            AddEvent(@event);
        }

        private void Process(DisableWriteProtection command)
        {
            // Disabling requires protection to be on, and enabling below requires it to be off, so
            // each toggle fails when the script is already in the target state.
            if (!_snapshot.IsProtected)
            {
                AddValidationFailure(new ValidationFailure("command", "Script is not Write-Protected")
                    { ErrorCode = "ScriptAggregate_5" });
            }

            if (!IsValid) { return; }

            var @event = ToEvent<WriteProtectionDisabled>(command);

            AddEvent(@event);
        }

        private void Process(EnableWriteProtection command)
        {
            if (_snapshot.IsProtected)
            {
                AddValidationFailure(new ValidationFailure("command", "Script is Write-Protected")
                    { ErrorCode = "ScriptAggregate_6" });
            }

            if (!IsValid) { return; }

            var @event = ToEvent<WriteProtectionEnabled>(command);

            AddEvent(@event);
        }

        private void Process(SetAsDefaultScriptForComposer command)
        {
            // The flag is last set by a ScriptBodyChanged event, so a script needs a body with all
            // four section markers before it can become the default.
            if (!_snapshot.IsComposerScript)
            {
                AddValidationFailure(new ValidationFailure("command", "Cannot set a Non-Composerscript as Default for the Composer")
                    { ErrorCode = "ScriptAggregate_7" });
            }

            if (!IsValid) { return; }

            var @event = ToEvent<IsDefaultScriptForComposer>(command);
            // Body and hash come from the snapshot, so the event carries the last accepted body
            // rather than anything in the command.
            @event.Body = _snapshot.Body;
            @event.Hash = _snapshot.Hash;

            AddEvent(@event);
        }

        private void Process(RemoveGraphColumn command)
        {
            var @event = ToEvent<GraphColumnRemoved>(command);
            @event.GraphColumnId = command.GraphColumnId;

            AddEvent(@event);
        }

        private void Process(ScriptCopyAsyncFinish command)
        {
            var @event = ToEvent<ScriptCopyAsyncFinished>(command);

            AddEvent(@event);
        }

        private void Process(DuplicateScriptFinish command)
        {
            var @event = ToEvent<DuplicateScriptFinished>(command);

            AddEvent(@event);
        }

        /// <summary>
        /// A script holds at most one graph column. When a different column is already set, a
        /// removal event is added first. The removal event carries the old id and the add event the
        /// new one; the removal hydrator ignores the id and just clears the field.
        /// </summary>
        private void Process(AddGraphColumn command)
        {
            // Guid.Empty (default) means no column is set. With column A set and command B, the
            // result is GraphColumnRemoved(A) then GraphColumnAdded(B). With no column set, or
            // with A set and command A, only GraphColumnAdded is emitted.
            if (_snapshot.GraphColumnId != default && _snapshot.GraphColumnId != command.GraphColumnId)
            {
                var removeEvent = ToEvent<GraphColumnRemoved>(command);
                removeEvent.GraphColumnId = _snapshot.GraphColumnId;

                AddEvent(removeEvent);
            }

            var @event = ToEvent<GraphColumnAdded>(command);

            @event.GraphColumnId = command.GraphColumnId;

            AddEvent(@event);
        }

        private void Hydrate(GraphColumnAdded @event)
        {
            _snapshot.GraphColumnId = @event.GraphColumnId;
        }

        private void Hydrate(GraphColumnRemoved @event)
        {
            // Resets to Guid.Empty whatever id the event carries, which is why the removal
            // hydrator does not need to match ids.
            _snapshot.GraphColumnId = default;
        }

        private void Hydrate(ScriptCreated @event)
        {
            _snapshot.IsComposerScript = @event.IsComposerScript;
            _snapshot.ScriptType = @event.ScriptType;
        }

        private void Hydrate(ScriptBodyChanged @event)
        {
            _snapshot.IsComposerScript = @event.IsComposerScript;
            _snapshot.Body = @event.Body;
            _snapshot.Hash = @event.Hash;
        }

        private void Hydrate(WriteProtectionDisabled @event)
        {
            _snapshot.IsProtected = false;
        }

        private void Hydrate(ScriptDeleted @event)
        {
            // Sets the flag on the base aggregate rather than in the snapshot.
            IsDeleted = true;
        }

        private void Hydrate(WriteProtectionEnabled @event)
        {
            _snapshot.IsProtected = true;
        }

        private void Hydrate(FieldListAdded @event)
        {
            // No duplicate check happens here; the AddFieldList processor rejects duplicates
            // before this event exists.
            _snapshot.FieldListIds.Add(@event.FileListId);
        }

        private void Hydrate(FieldListRemoved @event)
        {
            // List.Remove drops the first matching id and does nothing if the id is absent.
            _snapshot.FieldListIds.Remove(@event.FileListId);
        }
    }
}
