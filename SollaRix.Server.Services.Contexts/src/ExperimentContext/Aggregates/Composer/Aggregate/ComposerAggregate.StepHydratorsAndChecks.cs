/*
 * Applies recorded events to the composer snapshot, checks commands against it, and derives
 * follow-up events when a step changes. Each Hydrate overload copies one event's data onto
 * `_snapShot` or one of its steps, and the checks add validation failures instead of throwing.
 * `CheckStepComplete`, `CheckComposerComplete` and `GenerateStepConfig` run as a chain: each may
 * add an event, and the newest event is passed on so the next one is built from it through
 * `ToEvent`. The last link writes a text configuration from the safety limits and the ordered
 * steps, after `SetProgressInLimitsWhenPossible` decides which limit steps report progress.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate {
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
    using SollaRix.Server.Contract.Infrastructure.Commands;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Validators.Step.Components;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;
    using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Step;
    using FluentValidation.Results;

    public partial class ComposerAggregate : AggregateBase {
        /// <summary>
        /// `Single` throws if no step, or more than one step, has the event's id; all nine
        /// recording-criteria values and prefixes are overwritten together.
        /// </summary>
        private void Hydrate(ComposerStepRecordingCriteriaChanged @event) {
            var step = _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            step.DeltaCurrentIMilliAmpere = @event.DeltaCurrentIMilliAmpere;
            step.DeltaCurrentIMilliAmperePrefix = @event.DeltaCurrentIMilliAmperePrefix;
            step.DeltaTimeInSeconds = @event.DeltaTimeInSeconds;
            step.DeltaVoltageV12 = @event.DeltaVoltageV12;
            step.DeltaVoltageV12Prefix = @event.DeltaVoltageV12Prefix;
            step.DeltaVoltageV1R = @event.DeltaVoltageV1R;
            step.DeltaVoltageV1RPrefix = @event.DeltaVoltageV1RPrefix;
            step.DeltaVoltageV2R = @event.DeltaVoltageV2R;
            step.DeltaVoltageV2RPrefix = @event.DeltaVoltageV2RPrefix;
        }

        private void Hydrate(ComposerStepElectrodeModeSet @event) {
            // The cast throws if the matched step does not implement
            // `IComposerStepWithElectrodes`; `SetupStateMachine` runs on the step before any
            // electrode setter is called.
            var step = (IComposerStepWithElectrodes)_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            SetupStateMachine(step);
            switch (@event.ElectrodeType) {
                case ElectrodeTypeEnum.Electrode1:
                    step.SetElectrode1To(@event.ElectrodeMode);
                    break;
                case ElectrodeTypeEnum.Electrode2:
                    step.SetElectrode2To(@event.ElectrodeMode);
                    break;
                case ElectrodeTypeEnum.ElectrodeR:
                    step.SetElectrodeRTo(@event.ElectrodeMode);
                    break;
                // A reset (Undefined) is applied only when paired with the Off mode; any other mode with it
                // leaves the electrodes unchanged.
                case ElectrodeTypeEnum.Undefined:
                    if (@event.ElectrodeMode == ElectrodeModeEnum.Off) {
                        step.Reset(Logger);
                    }
                    break;
                // `All` changes no electrode, but the connection state is still saved below.
                case ElectrodeTypeEnum.All:
                    break;
                default:
                    // Any other enum value stops hydration with an exception.
                    throw new ArgumentOutOfRangeException($"{@event.ElectrodeType}");
            }

            // Whether or not the switch changed anything, the connection's state is saved through
            // the saver and copied onto `InitState` and `HistoryStates`, so the step carries its
            // current init and history states.
            var source = new AsyncStateMachineSaver<ElectrodeState, ElectrodeTransition>();
            step.Connection.SaveState(source);
            step.InitState = source.InitializableState;
            step.HistoryStates = source.HistoryStates;
        }

        private void Hydrate(ComposerStepCurrentValueTypeChanged @event) {
            var step = (IComposerStepWithCurrentValueType)_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            step.CurrentValueType = @event.CurrentValueType;
        }

        /// <summary>
        /// The event's `SiPrefix` is stored as the step's `DifferentialCapacitySiPrefix`.
        /// </summary>
        private void Hydrate(ComposerStepDifferntialCapacityChanged @event) {
            var step = (IComposerStepWithDifferentialCapacity)_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            step.DifferentialCapacity = @event.DifferentialCapacity;
            step.DifferentialCapacitySiPrefix = @event.SiPrefix;
        }

        private void Hydrate(ComposerStepVoltageValueTypeChanged @event) {
            var step = (IComposerStepWithVoltageValueType)_snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            step.VoltageValueType = @event.VoltageValueType;
        }

        private void Hydrate(ComposerStepCompleteChanged @event) {
            var step = _snapShot.Steps.Single(item => item.ComposerStepId == @event.ComposerStepId);
            // `WasStepComplete` holds the last completeness that was published;
            // `CheckStepComplete` compares it with the computed `IsStepComplete`.
            step.WasStepComplete = @event.IsComplete;
        }

        /// <summary>
        /// These limits are read later by `GenerateStepConfig`, which supplies defaults for any
        /// null values.
        /// </summary>
        private void Hydrate(SafetyLimitsChanged @event) {
            _snapShot.DelayCount = @event.DelayCount;
            _snapShot.LimitI = @event.LimitI;
            _snapShot.MaxLimitV12 = @event.MaxLimitV12;
            _snapShot.MinLimitV12 = @event.MinLimitV12;
            _snapShot.SiPrefixLimitI = @event.SiPrefixLimitI;
            _snapShot.SiPrefixMaxLimitV12 = @event.SiPrefixMaxLimitV12;
            _snapShot.SiPrefixMinLimitV12 = @event.SiPrefixMinLimitV12;
        }

        private void Hydrate(ComposerLocked @event) {
            // The flag is read by `CheckComposerLocked` and is cleared by `ComposerUnlocked`.
            _snapShot.IsLocked = true;
        }

        private void Hydrate(ComposerUnlocked @event) {
            _snapShot.IsLocked = false;
        }

        #region Lock

        private void CheckComposerLocked() {
            if (_snapShot.IsLocked) {
                // The failure is recorded rather than thrown, so other checks can still add their
                // own failures.
                AddValidationFailure(new ValidationFailure("ComposerLocked", "ComposerLocked") { ErrorCode = "ComposerAggregate_locked" });
            }
        }

        #endregion

        #region Complete

        /// <summary>
        /// Example: with `WasStepComplete` false and `IsStepComplete` true, a
        /// `ComposerStepCompleteChanged` with `IsComplete` true is added and handed on; if both
        /// flags are equal, the incoming event is handed on unchanged.
        /// </summary>
        private IAggregateEvent CheckStepComplete(IAggregateEvent @event, Guid composerStepId) {
            var step = _snapShot.Steps.Single(item => item.ComposerStepId == composerStepId);

            if (step.WasStepComplete == step.IsStepComplete) {
                return CheckComposerComplete(@event);
            }

            var completeChanged = ToEvent<ComposerStepCompleteChanged>(@event);
            completeChanged.IsComplete = step.IsStepComplete;
            completeChanged.ComposerStepId = step.ComposerStepId;
            AddEvent(completeChanged);

            return CheckComposerComplete(completeChanged);
        }

        private IAggregateEvent CheckComposerComplete(IAggregateEvent @event) {
            // An empty step list makes `All` true but `Any` false, so a composer without steps is
            // never complete.
            var isComplete = _snapShot.Steps.All(item => item.IsStepComplete) && _snapShot.Steps.Any();

            if (isComplete == _snapShot.IsComplete) {
                return GenerateStepConfig(@event);
            }

            var composerComplete = ToEvent<ComposerStartableChanged>(@event);
            composerComplete.IsStartable = isComplete;
            composerComplete.CellGroupId = _snapShot.CellGroupId;
            composerComplete.ExperimentId = _snapShot.ExperimentId;
            composerComplete.IsExperimentComposer = _snapShot.IsExperimentComposer;
            // Derived events are flagged with `IgnoreConcurrency`; the script event below is
            // flagged the same way.
            composerComplete.IgnoreConcurrency = true;
            AddEvent(composerComplete);

            return GenerateStepConfig(composerComplete);
        }

        private IAggregateEvent GenerateStepConfig(IAggregateEvent @event) {
            // While the snapshot is not complete, no script is built and the incoming event is
            // returned as the chain's result.
            if (!_snapShot.IsComplete) {
                return @event;
            }

            var withProgress = SetProgressInLimitsWhenPossible();

            var scriptBuilder = new StringBuilder();
            // If a prefix is null, the literal "0", "10" or "100" is used; if a prefix is set but
            // its value is null, the default 0, 10 or 100 is converted through that prefix. The
            // format keeps at least one integer digit and up to nine decimals, drops trailing
            // zeros and always uses a dot, so 2 gives "2" and 0.5 gives "0.5".
            var minVoltageLimit = _snapShot.SiPrefixMinLimitV12?.CalculateToBaseSiUnit(_snapShot.MinLimitV12 ?? 0m).ToString("#0.#########", CultureInfo.InvariantCulture) ?? "0";
            var maxVoltageLimit = _snapShot.SiPrefixMaxLimitV12?.CalculateToBaseSiUnit(_snapShot.MaxLimitV12 ?? 10m).ToString("#0.#########", CultureInfo.InvariantCulture) ?? "10";
            var currentLimit = _snapShot.SiPrefixLimitI?.CalculateToBaseSiUnit(_snapShot.LimitI ?? 100m).ToString("#0.#########", CultureInfo.InvariantCulture) ?? "100";
            var delayCount = _snapShot.DelayCount.ToString("#0.#########", CultureInfo.InvariantCulture);
            // Doubled braces produce literal braces, for example a line like `safetylimits =
            // {V12_min = 0, V12_max = 10, i = 100, delay_count = 3}`.
            scriptBuilder.Append($"\tsafetylimits = {{V12_min = {minVoltageLimit}, V12_max = {maxVoltageLimit}, i = {currentLimit}, delay_count = {delayCount}}}\n");
            scriptBuilder.Append("\tstepconf =\n");
            scriptBuilder.Append("\t{ \n");

            // Indexes count from zero in sorted order, not from the stored position: steps at
            // positions 5 and 2 become `[0]` for position 2 and `[1]` for position 5. Joining with
            // ",\n" leaves no comma after the last entry.
            var steps = _snapShot.Steps.OrderBy(item => item.PositionInList).Select((step, index) => (step, index)).Select(item => $"\t\t[{item.index}] = {item.step.ScriptContent}");
            scriptBuilder.Append(string.Join(",\n", steps) + "\n");
            
            scriptBuilder.Append("\t } \n");

            var streamEvent = ToEvent<ScriptConfigurationCreated>(@event);
            streamEvent.ScriptConfiguration = scriptBuilder.ToString();
            streamEvent.IgnoreConcurrency = true;
            // `withProgress` reports whether any progress setup from
            // `SetProgressInLimitsWhenPossible` applies.
            streamEvent.IsProgressPossible = withProgress;
            streamEvent.CellGroupId = _snapShot.CellGroupId;
            streamEvent.ExperimentId = _snapShot.ExperimentId;
            streamEvent.IsExperimentComposer = _snapShot.IsExperimentComposer;
            AddEvent(streamEvent);

            // The script event becomes the chain's result, so a later caller works from the newest
            // event.
            return streamEvent;
        }

        private bool SetProgressInLimitsWhenPossible() {
            // Only steps implementing `IComposerStepWithLimits` are considered, and all their
            // `AddProgress` flags are cleared first so no earlier choice remains.
            var steps = _snapShot.Steps.OrderBy(item => item.PositionInList).OfType<IComposerStepWithLimits>().ToList();
            foreach (var step in steps) {
                step.AddProgress = false;
            }
            // Only the last looping limit step in position order can take progress, and only if
            // its `ProgressPossible` is true.
            var stepWithLimitsLoop = steps.LastOrDefault(item => item.GotLimitWithLoops);
            if (stepWithLimitsLoop != null && stepWithLimitsLoop.ProgressPossible) {
                stepWithLimitsLoop.AddProgress = true;
                return true;
            }

            // Otherwise, if every limit step only switches to the next step, each one gets the
            // count of limit steps and reports progress. With no limit steps at all, `All` is true
            // and the method returns true without flagging any step.
            if (steps.All(stepWithLimit => stepWithLimit.GotLimitWithSwitchNextOnly)) {
                var numberOfSteps = steps.Count;
                steps.ForEach(stepWithLimit => {
                    stepWithLimit.NumberOfSteps = numberOfSteps;
                    stepWithLimit.AddProgress = true;
                });
                return true;
            }

            return false;
        }
        #endregion

        #region Validation

        private void CheckIfComposerStepExists<T>(T command) where T : IComposerStepId {
            // `All` is also true for an empty step list, so the failure is added whenever no step
            // carries the command's id.
            if (_snapShot.Steps.All(item => item.ComposerStepId != command.ComposerStepId))
                AddValidationFailure(new ValidationFailure("ComposerStepId", "Id does not exists") { ErrorCode = "ComposerAggregate_2" });
        }

        private void CheckIfComposerStepWithLimitExists<T>(T command) where T : IComposerStepId {
            // A step that exists but has no limits gets the same message and code as a missing
            // step.
            if (_snapShot.Steps.OfType<IComposerStepWithLimits>().All(item => item.ComposerStepId != command.ComposerStepId))
                AddValidationFailure(new ValidationFailure("ComposerStepId", "Id does not exists") { ErrorCode = "ComposerAggregate_2" });
        }

        private void CheckIfComposerStepWithCurrentValueTypeExists<T>(T command) where T : IComposerStepId {
            // This check uses its own message and the `ComposerAggregate_15` code, so a failure
            // here can be told apart from a missing id.
            if (_snapShot.Steps.OfType<IComposerStepWithCurrentValueType>().All(item => item.ComposerStepId != command.ComposerStepId))
                AddValidationFailure(new ValidationFailure("ComposerStepId", "Id with CurrentValueType does not exists") { ErrorCode = "ComposerAggregate_15" });
        }
        #endregion

    }
}
