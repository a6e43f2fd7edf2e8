/*
 * Turns composer-level and step-level commands into domain events for the composer aggregate. It
 * reads the current composer snapshot both to fill event fields and to decide whether a command is
 * allowed. Where a Process method has guards, such as the lock state, step existence, field
 * existence or duplicate ids, it returns once IsValid is false, before any event is added.
 * Accepted commands add one or more events through AddEvent, and later events are often built from
 * earlier ones through ToEvent so they share event data. Step positions are handled as zero-based
 * indexes: creation appends at Steps.Count, moves swap a step with its neighbour, and deletion
 * shifts later steps down by one.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using FluentValidation.Results;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate
{
    public partial class ComposerAggregate : AggregateBase
    {
        /// <summary>
        /// The setter casts the incoming snapshot to ComposerSnapshot and then prepares its steps.
        /// Steps with limits receive IndexResolver, and steps with electrodes go through
        /// SetupStateMachine.
        /// </summary>
        public override ISnapshot? Snapshot
        {
            get => _snapShot;
            protected set
            {
                _snapShot = (ComposerSnapshot?) value;
                // ToList materialises the filtered steps so that List<T>.ForEach can be used.
                _snapShot.Steps.OfType<IComposerStepWithLimits>().ToList().ForEach(stepWithLimits =>
                {
                    stepWithLimits.SetIndexResolver(IndexResolver);
                });

                // A step implementing both interfaces is handled by both passes, getting the
                // resolver first and then its state machine.
                _snapShot.Steps.OfType<IComposerStepWithElectrodes>().ToList().ForEach(SetupStateMachine);
            }
        }

        private void Process(RenameComposer command)
        {
            var composerRenamed = ToEvent<ComposerRenamed>(command);
            // Only the name is trimmed, so "  Run A " becomes "Run A". The cell group and
            // experiment ids are copied from the snapshot so the event carries them along with the
            // new name.
            composerRenamed.Name = command.Name.Trim();

            composerRenamed.CellGroupId = _snapShot!.CellGroupId;
            composerRenamed.ExperimentId = _snapShot.ExperimentId;

            AddEvent(composerRenamed);
        }

        private void Process(ChangeComposerDescription command)
        {
            ComposerDescriptionChanged composerDescriptionChanged = ToEvent<ComposerDescriptionChanged>(command);
            // Unlike the composer name, the description is stored untrimmed.
            composerDescriptionChanged.Description = command.Description;
            AddEvent(composerDescriptionChanged);
        }

        private void Process(DeleteComposer command)
        {
            ComposerDeleted composerDeleted = ToEvent<ComposerDeleted>(command);

            // The delete event carries the script's ids and its custom flag, read from the
            // snapshot.
            composerDeleted.ScriptId = _snapShot!.Script.ScriptId;
            composerDeleted.GraphColumnId = _snapShot.Script.GraphColumnId;
            composerDeleted.IsCustomScript = _snapShot.Script.IsCustomScript;

            AddEvent(composerDeleted);
        }

        private void Process(ChangeSafetyLimits command)
        {
            CheckComposerLocked();

            if (!IsValid)
            {
                return;
            }

            var safetyLimitsChanged = ToEvent<SafetyLimitsChanged>(command);
            // Each SI prefix falls back when the command leaves it null: the current limit falls
            // back to Nano, and both voltage limits fall back to Milli. For example, LimitI 5 with
            // no prefix is stored as 5 with Nano.
            safetyLimitsChanged.DelayCount = command.DelayCount;
            safetyLimitsChanged.LimitI = command.LimitI;
            safetyLimitsChanged.SiPrefixLimitI = command.SiPrefixLimitI ?? SiPrefixEnum.Nano;
            safetyLimitsChanged.MaxLimitV12 = command.MaxLimitV12;
            safetyLimitsChanged.SiPrefixMaxLimitV12 = command.SiPrefixMaxLimitV12 ?? SiPrefixEnum.Milli;
            safetyLimitsChanged.MinLimitV12 = command.MinLimitV12;
            safetyLimitsChanged.SiPrefixMinLimitV12 = command.SiPrefixMinLimitV12 ?? SiPrefixEnum.Milli;

            AddEvent(safetyLimitsChanged);
            
            // Completeness is rechecked only after the limits event has been added, and that event
            // is passed in.
            CheckComposerComplete(safetyLimitsChanged);
        }

        private void Process(CreateComposerStep command)
        {
            CheckComposerLocked();

            // The default field id is derived from the step type on every call, but it is checked
            // for existence only when CreateDefaultLimit is set.
            var fieldId = CreateDefaultFieldId(command.StepType);
            if (command.CreateDefaultLimit)
            {
                CheckIfFieldExists(fieldId);
            }

            // Step ids must be unique within the composer. A duplicate records ComposerAggregate_1
            // alongside any failure already recorded by the checks above.
            if (_snapShot!.Steps.Any(item => item.ComposerStepId == command.ComposerStepId))
            {
                AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), $"Id {command.ComposerStepId} already exists")
                {
                    ErrorCode = "ComposerAggregate_1"
                });
            }

            if (!IsValid)
            {
                return;
            }

            // IsComplete is cleared directly on the snapshot, not through an event, before the new
            // step's events are built.
            _snapShot.IsComplete = false;

            // A missing StepType becomes the enum's default value through GetValueOrDefault.
            var step = ToStep(command.StepType.GetValueOrDefault(), command.ComposerStepId);

            // Steps.Count is used as the new position, so the step is appended: with steps at 0, 1
            // and 2, the new step gets position 3.
            var valueBag = CreateDefaultStepEvents(command, step, _snapShot.Steps.Count, GenerateNewComposerStepName());

            // CheckStepComplete receives the value bag and returns the one the initialized event
            // is built from, so its result decides what the event carries.
            valueBag = CheckStepComplete(valueBag, command.ComposerStepId);

            var composerEvent = ToEvent<ComposerStepInitialized>(valueBag);
            composerEvent.ComposerStepId = step.ComposerStepId;

            AddEvent(composerEvent);
        }

        private void Process(DeleteComposerStep command)
        {
            CheckComposerLocked();
            this.CheckIfComposerStepExists(command);

            // A step can't be deleted while any limit on any step names it as NextStepId. Each
            // limit is paired with its owning step, and a match records ComposerAggregate_55.
            if (_snapShot!.Steps.OfType<IComposerStepWithLimits>()
                .SelectMany(item => item.Limits, (step, limit) => new { step, limit })
                .Any(targetstep => targetstep.limit.NextStepId == command.ComposerStepId))
            {
                AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), "Step is used as Target in Limits. Delete not possible")
                {
                    ErrorCode = "ComposerAggregate_55"
                });
            }

            if (!IsValid)
            {
                return;
            }

            var oldstep = _snapShot.Steps.Single(item => item.ComposerStepId == command.ComposerStepId);
            var composerStepDeleted = ToEvent<ComposerStepDeleted>(command);
            composerStepDeleted.ComposerStepId = command.ComposerStepId;
            // WillBeRecreated is false here, which marks a real delete as opposed to the
            // delete-and-recreate done by ChangeComposerStepType.
            composerStepDeleted.WillBeRecreated = false;
            AddEvent(composerStepDeleted);
            // The shift events get consecutive version numbers after the delete event's. For
            // example, deleting position 1 out of positions 0 to 3, with delete version v, moves
            // the step at 2 to 1 with v+1 and the step at 3 to 2 with v+2.
            var baseVersionNumber = composerStepDeleted.VersionNumber;

            // Only steps after the deleted one move down by one. The id filter keeps the deleted
            // step out of the loop.
            var previous = _snapShot.Steps.Where(item => item.PositionInList > oldstep.PositionInList)
                .Where(item => item.ComposerStepId != command.ComposerStepId)
                .OrderBy(item => item.PositionInList);
            foreach (var step in previous)
            {
                baseVersionNumber++;
                var stepPreviousPosition = ToEvent<ComposerStepChangedPosition>(composerStepDeleted);
                stepPreviousPosition.VersionNumber = baseVersionNumber;
                stepPreviousPosition.ComposerStepId = step.ComposerStepId;
                stepPreviousPosition.PositionInList = step.PositionInList - 1;
                // Each shift event sets IgnoreConcurrency and takes its other data from the delete
                // event through ToEvent.
                stepPreviousPosition.IgnoreConcurrency = true;
                AddEvent(stepPreviousPosition);
            }

            CheckComposerComplete(composerStepDeleted);
        }

        private void Process(ChangeComposerStepType command)
        {
            CheckComposerLocked();
            this.CheckIfComposerStepExists(command);

            var fieldId = CreateDefaultFieldId(command.StepType);
            if (command.CreateDefaultLimit)
            {
                CheckIfFieldExists(fieldId);
            }

            if (!IsValid)
            {
                return;
            }

            // The old step supplies the position and name that the replacement keeps, so the step
            // stays at its place in the list under the same name.
            var oldstep = _snapShot!.Steps.Single(item => item.ComposerStepId == command.ComposerStepId);
            var composerStepDeleted = ToEvent<ComposerStepDeleted>(command);
            // The step is deleted with WillBeRecreated true and then initialized again under the
            // same id. No NextStepId target check runs here as it does in DeleteComposerStep, and
            // no position shifts are emitted.
            composerStepDeleted.WillBeRecreated = true;
            composerStepDeleted.ComposerStepId = command.ComposerStepId;
            AddEvent(composerStepDeleted);

            // This CreateComposerStep command is built from the delete event and passed to
            // CreateDefaultStepEvents, not to Process(CreateComposerStep), so that method's
            // duplicate-id and IsComplete steps don't run here.
            var createCommand = ToCommand<CreateComposerStep>(composerStepDeleted);
            createCommand.ComposerStepId = oldstep.ComposerStepId;
            createCommand.StepType = command.StepType;
            createCommand.CreateDefaultLimit = command.CreateDefaultLimit;

            var step = ToStep(command.StepType.GetValueOrDefault(), command.ComposerStepId);

            var valueBag = CreateDefaultStepEvents(createCommand, step, oldstep.PositionInList, oldstep.Name);

            valueBag = CheckStepComplete(valueBag, command.ComposerStepId);

            var stepInitializedEvent = ToEvent<ComposerStepInitialized>(valueBag);
            stepInitializedEvent.ComposerStepId = step.ComposerStepId;

            AddEvent(stepInitializedEvent);
        }

        private void Process(RenameComposerStep command)
        {
            CheckComposerLocked();
            this.CheckIfComposerStepExists(command);

            // Unlike RenameComposer, the step name is stored untrimmed.
            if (!IsValid) return;

            var composerStepRenamed = ToEvent<ComposerStepRenamed>(command);
            composerStepRenamed.ComposerStepId = command.ComposerStepId;
            composerStepRenamed.Name = command.Name;

            AddEvent(composerStepRenamed);
        }

        private void Process(IncrementComposerStepPosition command)
        {
            CheckComposerLocked();

            this.CheckIfComposerStepExists(command);

            if (!IsValid)
            {
                return;
            }

            // Reading the position needs the step to exist. CheckIfComposerStepExists only records
            // a failure, so IsValid is checked before Single runs for an unknown id.
            var pos = _snapShot!.Steps.Single(item => item.ComposerStepId == command.ComposerStepId).PositionInList;
            // The last step holds the highest PositionInList. With steps at 0 to 4, the step at 4
            // can't move up and records ComposerAggregate_4.
            var maxpos = _snapShot.Steps.Max(item => item.PositionInList);

            if (pos == maxpos)
            {
                AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), $"Maximum Position reached")
                {
                    ErrorCode = "ComposerAggregate_4"
                });
            }

            if (!IsValid)
            {
                return;
            }

            // Single needs exactly one step at pos + 1. The two events swap the pair: moving the
            // step at 2 gives it position 3, and the step that was at 3 gets position 2.
            var previous = _snapShot.Steps.Single(item => item.PositionInList == pos + 1);
            var composerDecrement = ToEvent<ComposerStepChangedPosition>(command);
            composerDecrement.ComposerStepId = command.ComposerStepId;
            composerDecrement.PositionInList = pos + 1;
            AddEvent(composerDecrement);

            // The second event is built from the first so the pair share event data; it then gets
            // the neighbour's id and the old position.
            var composerIncrement = ToEvent<ComposerStepChangedPosition>(composerDecrement);
            composerIncrement.ComposerStepId = previous.ComposerStepId;
            composerIncrement.PositionInList = pos;
            AddEvent(composerIncrement);

            // Completeness is rechecked once, after both position events have been added.
            CheckComposerComplete(composerIncrement);
        }

        private void Process(DecrementComposerStepPosition command)
        {
            CheckComposerLocked();

            this.CheckIfComposerStepExists(command);

            if (!IsValid)
            {
                return;
            }

            // IsValid is checked first here too, so Single only runs for a known id.
            var pos = _snapShot!.Steps.Single(item => item.ComposerStepId == command.ComposerStepId).PositionInList;

            // Position 0 is the first step and can't move down, so ComposerAggregate_5 is recorded
            // instead.
            if (pos == 0)
            {
                AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), $"Minimum Position reached")
                {
                    ErrorCode = "ComposerAggregate_5"
                });
            }

            if (!IsValid)
            {
                return;
            }

            // This mirrors the increment case: the step at 3 gets position 2 and the step that was
            // at 2 gets position 3. Single needs exactly one step at pos - 1.
            var previous = _snapShot.Steps.Single(item => item.PositionInList == pos - 1);
            var composerDecrement = ToEvent<ComposerStepChangedPosition>(command);
            composerDecrement.ComposerStepId = command.ComposerStepId;
            composerDecrement.PositionInList = pos - 1;
            AddEvent(composerDecrement);

            var composerIncrement = ToEvent<ComposerStepChangedPosition>(composerDecrement);
            composerIncrement.ComposerStepId = previous.ComposerStepId;
            composerIncrement.PositionInList = pos;
            AddEvent(composerIncrement);

            CheckComposerComplete(composerIncrement);
        }
    }
}
