/*
 * Validates references from incoming step commands and builds the default event sequence for a
 * newly created composer step. The Check methods search the aggregate's `_snapShot` (its steps,
 * their limits and limit conditions, and the script's field lists) and record a
 * `ValidationFailure` through `AddValidationFailure` when no matching id exists, rather than
 * throwing. `GetField` and `IndexResolver` look items up directly with `Single`.
 * `CreateDefaultStepEvents` first adds a `ComposerStepCreated` event, then `CreateStepEvents`
 * picks a per-type builder that appends further default events. Each new event is built from the
 * event before it and passed on as `lastEvent`.
 */
using System;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Limit.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Step;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
using FluentValidation;
using FluentValidation.Results;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate
{
    public partial class ComposerAggregate : AggregateBase
    {
        /// <summary>
        /// Only steps implementing `IComposerStepWithVoltageValueType` count, so an id that belongs
        /// to another kind of step still fails with code `ComposerAggregate_16`.
        /// </summary>
        private void CheckIfComposerStepWithVoltageValueTypeExists<T>(T command)
            where T : IComposerStepId
        {
            // `All` is true on an empty sequence, so a snapshot with no such steps always records
            // the failure.
            if (_snapShot.Steps.OfType<IComposerStepWithVoltageValueType>().All(item => item.ComposerStepId != command.ComposerStepId))
            {
                this.AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), "Id with VoltageValueType does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_16" });
            }
        }

        /// <summary>
        /// Matches only the concrete `ComposerStepConstantCurrent` type, so an id of any other step
        /// kind records failure `ComposerAggregate_17`.
        /// </summary>
        private void CheckIfComposerStepConstantCurrentExists<T>(T command)
            where T : IComposerStepId
        {
            if (_snapShot.Steps.OfType<ComposerStepConstantCurrent>().All(item => item.ComposerStepId != command.ComposerStepId))
            {
                this.AddValidationFailure(new ValidationFailure(nameof(command.ComposerStepId), "Id with ConstantCurrent does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_17" });
            }
        }

        /// <summary>
        /// Flattens the limits of every step implementing `IComposerStepWithLimits`; the id only
        /// has to appear under some step, not under a particular one.
        /// </summary>
        private void CheckIfLimitExists<T>(T command) where T : ILimitId
        {
            if (_snapShot.Steps.OfType<IComposerStepWithLimits>().SelectMany(limits => limits.Limits).All(item => item.LimitId != command.LimitId))
            {
                this.AddValidationFailure(new ValidationFailure(nameof(command.LimitId), "Id does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_14" });
            }
        }

        /// <summary>
        /// Searches two levels deep, from steps to their limits to those limits' conditions, and
        /// reports a miss under code `ComposerAggregate_14` against the `LimitConditionId`
        /// property.
        /// </summary>
        private void CheckIfLimitConditionExists<T>(T command) where T : ILimitConditionId
        {
            if (_snapShot.Steps.OfType<IComposerStepWithLimits>().SelectMany(composerStepWithLimits => composerStepWithLimits.Limits).SelectMany(limit => limit.LimitConditions)
                .All(limitCondition => limitCondition.LimitConditionId != command.LimitConditionId))
            {
                this.AddValidationFailure(new ValidationFailure(nameof(command.LimitConditionId), "Id does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_14" });
            }
        }

        /// <summary>
        /// Checks a field id against every field in every list of the script, recording
        /// `ComposerAggregate_4` when none matches.
        /// </summary>
        private void CheckIfFieldExists(Guid fieldId)
        {
            // A default Guid returns early, so no failure is added for it.
            if (fieldId == default)
            {
                return;
            }

            if (_snapShot.Script.FieldLists.SelectMany(lists => lists.Fields).All(item => item.FieldId != fieldId))
            {
                this.AddValidationFailure(new ValidationFailure($"{nameof(fieldId)}", "Id does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_4" });
            }
        }

        /// <summary>
        /// Same lookup as `CheckIfFieldExists` but with no early return, so every `FieldId` value,
        /// including the default Guid, is looked up.
        /// </summary>
        private void CheckIfLimitConditionFieldExists<T>(T command) where T : ILimitCondition
        {
            if (_snapShot.Script.FieldLists.SelectMany(lists => lists.Fields).All(item => item.FieldId != command.FieldId))
            {
                this.AddValidationFailure(new ValidationFailure($"{nameof(command.FieldId)}", "Id does not exists") { Severity = Severity.Error, ErrorCode = "ComposerAggregate_4" });
            }
        }

        /// <summary>
        /// `Single` throws if no field, or more than one field, has this id across all lists. A
        /// missing id therefore raises an exception instead of the validation failure the Check
        /// methods produce.
        /// </summary>
        private DefaultField GetField(Guid fieldId)
        {
            return _snapShot.Script.FieldLists.SelectMany(lists => lists.Fields).Single(item => item.FieldId == fieldId);
        }

        /// <summary>
        /// Returns the stored `PositionInList` of the step with this id; `Single` throws when no
        /// step, or more than one step, matches.
        /// </summary>
        private int IndexResolver(Guid id)
        {
            return _snapShot.Steps.Single(item => item.ComposerStepId == id).PositionInList;
        }

        /// <summary>
        /// Dispatches on the runtime step type to the matching default builder and returns the last
        /// event it added. The returned event is what later events are chained from.
        /// </summary>
        private IAggregateEvent CreateStepEvents(CreateComposerStep command, IComposerStep step, IAggregateEvent lastEvent)
        {
            switch (step)
            {
                case ComposerStepConstantCurrent stepConstantCurrent:
                    lastEvent = CreateDefaultConstantCurrent(command, lastEvent, stepConstantCurrent);
                    break;
                case ComposerStepConstantVoltage stepConstantVoltage:
                    lastEvent = CreateDefaultConstantVoltage(command, lastEvent, stepConstantVoltage);
                    break;
                case ComposerStepGeis stepGeis:
                    lastEvent = CreateDefaultGeis(command, lastEvent, stepGeis);
                    break;
                // An off step gets no extra events, so the incoming `lastEvent`, the step-created
                // event when called from `CreateDefaultStepEvents`, is returned unchanged.
                case ComposerStepOff:
                    break;
                case ComposerStepOpenCircuitVoltage:
                    lastEvent = CreateOpenCircuitVoltage(command, lastEvent);
                    break;
                case ComposerStepPeis stepPeis:
                    lastEvent = CreateDefaultPeis(command, lastEvent, stepPeis);
                    break;
                case ComposerStepVoltageScan stepVoltageScan:
                    lastEvent = CreateDefaultVoltageScan(command, lastEvent, stepVoltageScan);
                    break;
                // Any step type not listed here throws, so adding a new step class requires a new
                // case.
                default:
                    throw new ArgumentOutOfRangeException(nameof(step));
            }

            return lastEvent;
        }

        /// <summary>
        /// Emits the step-created event before any per-type events, so the later events are chained
        /// from it.
        /// </summary>
        private IAggregateEvent CreateDefaultStepEvents(CreateComposerStep command, IComposerStep step, int positionInList, string stepName)
        {
            var evtStepCreated = ToEvent<ComposerStepCreated>(command);
            evtStepCreated.ComposerStepId = command.ComposerStepId;
            evtStepCreated.Name = stepName;
            // A null `StepType` on the command is recorded as the enum's default value.
            evtStepCreated.StepType = command.StepType.GetValueOrDefault();
            evtStepCreated.PositionInList = positionInList;
            evtStepCreated.StepMode = step.Mode;
            evtStepCreated.IsStepComplete = step.IsStepComplete;
            // `AddEvent` returns the event used as the starting point for the chain of default
            // events.
            var lastEvent = AddEvent(evtStepCreated);

            lastEvent = CreateStepEvents(command, step, lastEvent);

            return lastEvent;
        }

        /// <summary>
        /// Open-circuit voltage gets only an optional limit and a recording event with arguments 1
        /// and 99999; it gets no bandwidth, value or electrode events.
        /// </summary>
        private IAggregateEvent CreateOpenCircuitVoltage(CreateComposerStep command, IAggregateEvent lastEvent)
        {
            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            // Runs whether or not a limit was created, so the recording event chains from the
            // limit event when one exists and otherwise from the incoming event.
            lastEvent = CreateDefaultRecodingEvent(command, 1, 99999, lastEvent);

            return lastEvent;
        }

        /// <summary>
        /// Constant current starts with a differential capacity of 1 with the Milli prefix, added
        /// before the optional limit so it is always the first default event after the step-created
        /// event.
        /// </summary>
        private IAggregateEvent CreateDefaultConstantCurrent(CreateComposerStep command, IAggregateEvent lastEvent, ComposerStepConstantCurrent step)
        {
            // Built from the previous event rather than from the command, unlike
            // `ComposerStepCreated`, continuing the chain.
            var evtSetDifferntialCapacity = ToEvent<ComposerStepDifferntialCapacityChanged>(lastEvent);
            evtSetDifferntialCapacity.ComposerStepId = command.ComposerStepId;
            evtSetDifferntialCapacity.DifferentialCapacity = 1;
            evtSetDifferntialCapacity.SiPrefix = SiPrefixEnum.Milli;
            lastEvent = AddEvent(evtSetDifferntialCapacity);

            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            lastEvent = CreateBandWidthEvent(command, BandwidthEnum.Medium, lastEvent);
            // Recording arguments are 1 and 0.01m here; unlike the voltage-based builders, no
            // value-type events are added before the electrode event.
            lastEvent = CreateDefaultRecodingEvent(command, 1, 0.01m, lastEvent);
            lastEvent = CreateDefaultValueEvents(command, lastEvent);
            lastEvent = CreateDefaultElectrodeEvent(command, lastEvent, step);

            return lastEvent;
        }

        /// <summary>
        /// Same sequence as constant current minus the differential capacity event, plus
        /// `CreateDefaultValueTypeEvents` between the value and electrode events.
        /// </summary>
        private IAggregateEvent CreateDefaultConstantVoltage(CreateComposerStep command, IAggregateEvent lastEvent, ComposerStepConstantVoltage step)
        {
            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            lastEvent = CreateBandWidthEvent(command, BandwidthEnum.Medium, lastEvent);
            lastEvent = CreateDefaultRecodingEvent(command, 1, 0.01m, lastEvent);
            lastEvent = CreateDefaultValueEvents(command, lastEvent);
            lastEvent = CreateDefaultValueTypeEvents(command, lastEvent);
            lastEvent = CreateDefaultElectrodeEvent(command, lastEvent, step);

            return lastEvent;
        }

        /// <summary>
        /// A voltage scan adds a slew rate of 1 with the Milli prefix first, then follows the same
        /// steps as constant voltage.
        /// </summary>
        private IAggregateEvent CreateDefaultVoltageScan(CreateComposerStep command, IAggregateEvent lastEvent, ComposerStepVoltageScan step)
        {
            var evtSetSlewRate = ToEvent<ComposerStepSlewRateChanged>(lastEvent);
            evtSetSlewRate.ComposerStepId = command.ComposerStepId;
            evtSetSlewRate.SlewRate = 1;
            evtSetSlewRate.SiPrefix = SiPrefixEnum.Milli;
            lastEvent = AddEvent(evtSetSlewRate);

            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            lastEvent = CreateBandWidthEvent(command, BandwidthEnum.Medium, lastEvent);
            lastEvent = CreateDefaultRecodingEvent(command, 1, 0.01m, lastEvent);
            lastEvent = CreateDefaultValueEvents(command, lastEvent);
            lastEvent = CreateDefaultValueTypeEvents(command, lastEvent);
            lastEvent = CreateDefaultElectrodeEvent(command, lastEvent, step);

            return lastEvent;
        }

        /// <summary>
        /// Impedance-style builder: EIS defaults are added after bandwidth and before recording,
        /// whose arguments are 99999 for both values.
        /// </summary>
        private IAggregateEvent CreateDefaultPeis(CreateComposerStep command, IAggregateEvent lastEvent, ComposerStepPeis step)
        {
            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            lastEvent = CreateBandWidthEvent(command, BandwidthEnum.Medium, lastEvent);
            lastEvent = CreateDefaultEisEvents(command, lastEvent);
            // Recording comes after the EIS events here, whereas the other builders add it
            // directly after bandwidth.
            lastEvent = CreateDefaultRecodingEvent(command, 99999, 99999, lastEvent);
            lastEvent = CreateDefaultValueEvents(command, lastEvent);
            lastEvent = CreateDefaultValueTypeEvents(command, lastEvent);
            lastEvent = CreateDefaultElectrodeEvent(command, lastEvent, step);

            return lastEvent;
        }

        /// <summary>
        /// Event sequence identical to `CreateDefaultPeis`; only the step type passed to
        /// `CreateDefaultElectrodeEvent` differs.
        /// </summary>
        private IAggregateEvent CreateDefaultGeis(CreateComposerStep command, IAggregateEvent lastEvent, ComposerStepGeis step)
        {
            if (command.CreateDefaultLimit)
            {
                lastEvent = CreateDefaultLimitEvent(command, lastEvent);
            }

            lastEvent = CreateBandWidthEvent(command, BandwidthEnum.Medium, lastEvent);
            lastEvent = CreateDefaultEisEvents(command, lastEvent);
            lastEvent = CreateDefaultRecodingEvent(command, 99999, 99999, lastEvent);
            lastEvent = CreateDefaultValueEvents(command, lastEvent);
            lastEvent = CreateDefaultValueTypeEvents(command, lastEvent);
            lastEvent = CreateDefaultElectrodeEvent(command, lastEvent, step);

            return lastEvent;
        }
    }
}
