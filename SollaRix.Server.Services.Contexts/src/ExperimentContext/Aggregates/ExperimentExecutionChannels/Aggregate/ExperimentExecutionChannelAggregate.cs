/*
 * Runs one cell's ordered scripts on a device channel as an event-sourced aggregate, and tracks
 * the cell's measurements, progress and errors. Commands reach the Process overloads, which check
 * the snapshot and emit events. The registered Hydrate overloads apply stored events back onto the
 * snapshot. Cell execution is a state machine: ExecuteCommand sends a CellExecutionCommandEnum to
 * a Try method. SetScriptState and SetCellState then change the snapshot in place and emit
 * state-changed events, announcing percentages and measurement completion along the way. Command
 * handlers, transitions and hydrators all share the state in _snapShot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate
{
#pragma warning disable CA1812 // Add sealed modifier
    /// <summary>
    /// Holds one channel execution. The private constructor wires up the handlers, and the two
    /// public constructors either replay stored history or start a new execution from a
    /// StartExperimentExecutionChannel command.
    /// </summary>
    public class ExperimentExecutionChannelAggregate : AggregateBase
#pragma warning restore CA1812 // Add sealed modifier
    {
        /// <summary>
        /// Current state of the channel execution. It is replaced through the Snapshot setter and
        /// changed both by hydrators and directly by SetScriptState and SetCellState before their
        /// events are added.
        /// </summary>
        ExperimentExecutionChannelSnapshot _snapShot;
        /// <summary>
        /// Shared setup for both public constructors: creates an empty snapshot, then maps each
        /// command type to its Process overload and each event type to its Hydrate overload. No
        /// hydrator is registered here for the other events this class emits, such as
        /// MeasurementToCellAdded, ConnectionMatrixChanged, ScriptInitCompleted or
        /// LastErrorLogHidden.
        /// </summary>
        private ExperimentExecutionChannelAggregate(ILogger logger) : base(logger)
        {
            _snapShot = CreateSnapshot<ExperimentExecutionChannelSnapshot>();

            RegisterProcessor<PrepareFieldListForMeasurement>(Process);
            RegisterProcessor<PrepareMeasurement>(Process);

            RegisterProcessor<AddMeasurementToCell>(Process);

            RegisterProcessor<ExecuteCellCommand>(Process);
            RegisterProcessor<AbortChannelExecutionExistingData>(Process);
            RegisterProcessor<AbortChannelExecutionCellRemoval>(Process);
            RegisterProcessor<StopChannelExecutionUserRequest>(Process);
            RegisterProcessor<AbortChannelExecutionChannelRemoval>(Process);

            RegisterProcessor<AddScriptProgress>(Process);

            RegisterProcessor<ChangeConnectionMatrix>(Process);

            RegisterProcessor<DeleteExperimentExecutionChannel>(Process);

            RegisterProcessor<UpdateCustomScriptExperimentExecutionChannel>(Process);

            RegisterProcessor<CompleteScriptInit>(Process);

            RegisterProcessor<SetLastErrorVisible>(Process);
            RegisterProcessor<SetLastErrorHidden>(Process);

            RegisterHydrator<FieldListForMeasurementPrepared>(Hydrate);
            RegisterHydrator<ExperimentExecutionChannelStarted>(Hydrate);
            RegisterHydrator<StateChangedCellExecution>(Hydrate);
            RegisterHydrator<StateChangedScriptExecution>(Hydrate);
            RegisterHydrator<StateChangedMeasurementExecution>(Hydrate);
            RegisterHydrator<MeasurementPrepared>(Hydrate);
            RegisterHydrator<ScriptPercentageChanged>(Hydrate);
            RegisterHydrator<CellPercentageChanged>(Hydrate);
            RegisterHydrator<ExperimentExecutionChannelDeleted>(Hydrate);
            RegisterHydrator<LastErrorLogVisible>(Hydrate);
        }

        /// <summary>
        /// Rebuilds an existing execution by replaying its stored events through the registered
        /// hydrators.
        /// </summary>
        public ExperimentExecutionChannelAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
            : this(logger)
        {
            HydrateWith(events);
        }

        /// <summary>
        /// Starts a new execution, and emits nothing if command validation fails. Otherwise the
        /// Started event defines the script list and each script gets a log measurement.
        /// StartScript then moves the cell from Idle to StartingWithReset, with the
        /// lowest-positioned waiting script set to PrepareForStart.
        /// </summary>
        public ExperimentExecutionChannelAggregate(StartExperimentExecutionChannel command, ILogger logger)
            : this(logger)
        {
            AddCommandValidations(command);

            if (!IsValid)
                return;

            SetNewCommandContext(command);

            // Scripts are copied with their positions. The hydrator for this event turns them into
            // ScriptEntity objects in Waiting state at 0 percent and does not carry IsComplete
            // over.
            var e = new ExperimentExecutionChannelStarted
            {
                CellGroupId = command.CellGroupId,
                CellGroupName = command.CellGroupName,
                ExperimentExecutionId = command.ExperimentExecutionId,
                ExperimentName = command.ExperimentName,
                HardwareDataReductionEnabled = command.HardwareDataReductionEnabled,
                CellTag = command.CellTag,
                ChannelId = command.ChannelId,
                DeviceId = command.DeviceId,
                ChannelName = command.ChannelName,
                DeviceName = command.DeviceName,
                Electrode1Weight = command.Electrode1Weight,
                Electrode2Weight = command.Electrode2Weight,
                Scripts = command.Scripts.Select(script => new ScriptCreated
                {
                    ComposerId = script.ComposerId,
                    ComposerName = script.ComposerName,
                    IsComplete = script.IsComplete,
                    ScriptId = script.ScriptId,
                    PositionInList = script.PositionInList
                }).ToList()
            };

            AddEvent(e);

            // _snapShot.Scripts is set only by the ExperimentExecutionChannelStarted hydrator, so
            // this loop depends on the event above and must stay after AddEvent(e).
            foreach (var script in _snapShot.Scripts)
            {
                CreateLogMeasurement(script);
            }

            // The Started hydrator leaves the cell Idle, the one state from which TryStartScript
            // accepts StartScript.
            if (!ExecuteCommand(CellExecutionCommandEnum.StartScript))
                Logger.LogError("Could not Start Cell. Cell:{@Cell}", _snapShot.AggregateId);
        }

        /// <summary>
        /// Exposes the snapshot to the base class. The setter casts, so assigning any other
        /// ISnapshot type throws InvalidCastException.
        /// </summary>
        public override ISnapshot Snapshot
        {
            get { return _snapShot; }
            protected set { _snapShot = (ExperimentExecutionChannelSnapshot)value; }
        }

        /// <summary>
        /// Accepts a field list only while the current script is Started and none of its
        /// measurements has the same file name, ignoring case. The hydrator for the resulting event
        /// does nothing, so the snapshot records a measurement only when PrepareMeasurement
        /// follows.
        /// </summary>
        private void Process(PrepareFieldListForMeasurement command)
        {
            if ((_snapShot.GetCurrentScript() == null) || (_snapShot.GetCurrentScript().CurrentStatus != ScriptExecutionStatusEnum.Started))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("NoStartedScript", "No started Script found for Device") { ErrorCode = "NoStartedScript-1" });
                Logger.LogError("No Started Script found for Measurement");
            }

            // Returns before the duplicate check, which dereferences the current script and would
            // throw if there were none.
            if (!IsValid)
                return;

            // ToLowerInvariant on both sides makes the match case-insensitive: an existing
            // Run1.CSV blocks run1.csv.
            if (_snapShot.GetCurrentScript().Measurements.Any(item => item.FileName.ToLowerInvariant() == command.File.ToLowerInvariant()))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("MeasurementAlreadyExists", "Measurement " + command.File + " already exists") { ErrorCode = "ExistingMeasurement-1" });
                Logger.LogError("Measurement already exists (PrepareFieldListForMeasurement)");
            }

            if (!IsValid)
                return;

            var e = ToEvent<FieldListForMeasurementPrepared>(command);
            e.ChannelId = command.ChannelId;
            e.DeviceId = command.DeviceId;
            e.ComposerId = command.ComposerId;
            e.File = command.File;
            e.MeasurementId = command.MeasurementId;
            e.MsgCount = command.MsgCount;
            e.Time = command.Time;
            e.HeaderFields = command.HeaderFields;

            AddEvent(e);
        }

        /// <summary>
        /// Uses the same guards as PrepareFieldListForMeasurement. On success it emits
        /// MeasurementPrepared, whose hydrator appends a MeasurementEntity to the script matched by
        /// ScriptId. Later duplicate checks and measurement completion events see that entity.
        /// </summary>
        private void Process(PrepareMeasurement command)
        {
            if ((_snapShot.GetCurrentScript() == null) || (_snapShot.GetCurrentScript().CurrentStatus != ScriptExecutionStatusEnum.Started))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("NoStartedScript", "No started Script found for Device") { ErrorCode = "NoStartedScript-1" });
                Logger.LogError("No Started Script found for Measurement");
            }

            if (!IsValid)
                return;

            if (_snapShot.GetCurrentScript().Measurements.Any(item => item.FileName.ToLowerInvariant() == command.File.ToLowerInvariant()))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("MeasurementAlreadyExists", "Measurement " + command.File + " already exists") { ErrorCode = "ExistingMeasurement-1" });
                Logger.LogError("Measurement already exists (PrepareMeasurement)");
            }

            if (!IsValid)
                return;

            // With IgnoreConcurrency set, the command's version is overwritten with the
            // aggregate's current version before the event is built.
            if (command.IgnoreConcurrency)
                command.VersionNumber = VersionNumber;

            // Experiment, cell group and script details come from the snapshot and the current
            // script, not from the command. IsLogfile is false here, unlike the log measurements
            // that CreateLogMeasurement adds.
            var e = ToEvent<MeasurementPrepared>(command);
            e.ExperimentName = _snapShot.ExperimentName;
            e.VersionNumber = VersionNumber;
            e.CellGroupId = _snapShot.CellGroupId;
            e.CellGroupName = _snapShot.CellGroupName;
            e.ExperimentExecutionId = _snapShot.ExperimentExecutionId;
            e.CellTag = _snapShot.CellTag;
            e.FieldListId = command.FieldListId;
            e.FileName = command.File;
            e.MeasurementId = command.MeasurementId;
            e.ComposerId = _snapShot.GetCurrentScript().ComposerId;
            e.ComposerName = _snapShot.GetCurrentScript().ComposerName;
            e.ScriptId = _snapShot.GetCurrentScript().ScriptId;
            e.DeviceId = command.DeviceId;
            e.ChannelId = command.ChannelId;
            e.IsLogfile = false;
            e.HardwareReductionEnabled = _snapShot.HardwareDataReductionEnabled;
            e.FieldDetailsList = command.FieldDetailsList;
            e.StringIntegerMapping = command.StringIntegerMapping;
            AddEvent(e);

            Logger.LogDebug("Added Measurement {FileName} for Composer {ComposerName} to Cell {Hash}", e.FileName, e.ComposerName, e.CellTag);
        }

        /// <summary>
        /// Copies the command into a MeasurementToCellAdded event without any validation. Only the
        /// hardware reduction flag comes from the snapshot.
        /// </summary>
        private void Process(AddMeasurementToCell command)
        {
            var ev = ToEvent<MeasurementToCellAdded>(command);
            ev.ExperimentName = command.ExperimentName;
            ev.CellGroupId = command.CellGroupId;
            ev.CellGroupName = command.CellGroupName;
            ev.ExperimentExecutionId = command.ExperimentExecutionId;
            ev.CellTag = command.CellTag;
            ev.FieldListId = command.FieldListId;
            ev.FileName = command.FileName;
            ev.MeasurementId = command.MeasurementId;
            ev.ComposerId = command.ComposerId;
            ev.ComposerName = command.ComposerName;
            ev.ScriptId = command.ScriptId;
            ev.DeviceId = command.DeviceId;
            ev.ChannelId = command.ChannelId;
            ev.IsLogfile = command.IsLogfile;
            ev.HardwareReductionEnabled = _snapShot.HardwareDataReductionEnabled;
            ev.FieldDetailsList = command.FieldDetailsList;
            ev.StringIntegerMapping = command.StringIntegerMapping;
            AddEvent(ev);
        }

        /// <summary>
        /// Sends an explicit cell command through PerformCommandOnCell, which adds the validation
        /// and state checks.
        /// </summary>
        private void Process(ExecuteCellCommand command)
        {
            PerformCommandOnCell(command);
        }

        /// <summary>
        /// Overwrites the channel and device ids on the command with the snapshot's before
        /// aborting. The User reason maps to Stop in PerformAbort.
        /// </summary>
        private void Process(StopChannelExecutionUserRequest command)
        {
            Logger.LogInformation("Aborting cell execution for cell: {AggregateId}", command.AggregateId);
            command.ChannelId = _snapShot.ChannelId;
            command.DeviceId = _snapShot.DeviceId;

            PerformAbort(command, CellExecutionStateChangedReason.User);
        }

        /// <summary>
        /// CellRemoval maps to ErrorOccured. From most states that runs a full abort; from Aborting
        /// or UnrecoverableError it only returns the cell to Idle.
        /// </summary>
        private void Process(AbortChannelExecutionCellRemoval command)
        {
            PerformAbort(command, CellExecutionStateChangedReason.CellRemoval);
        }

        /// <summary>
        /// The Error reason maps to the Abort cell command.
        /// </summary>
        private void Process(AbortChannelExecutionExistingData command)
        {
            PerformAbort(command, CellExecutionStateChangedReason.Error);
        }

        /// <summary>
        /// ChannelRemoval maps to Abort, the same as Error.
        /// </summary>
        private void Process(AbortChannelExecutionChannelRemoval command)
        {
            PerformAbort(command, CellExecutionStateChangedReason.ChannelRemoval);
        }

        /// <summary>
        /// The current script's progress may never go down. Example with the current script at 40:
        /// a command of 40 sets ForceSuccessful and emits nothing, and 30 adds an
        /// ExistingPercentageIsGreater failure. A command of 60 emits ScriptPercentageChanged and
        /// then recomputes the cell average.
        /// </summary>
        private void Process(AddScriptProgress command)
        {
            var sendProgress = false;
            if ((_snapShot.GetCurrentScript() == null) || (_snapShot.GetCurrentScript().CurrentStatus != ScriptExecutionStatusEnum.Started))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("NoStartedScript", "No started Script found for Device") { ErrorCode = "NoStartedScript-1" });
            }

            if (_snapShot.GetCurrentScript() != null)
            {
                if (_snapShot.GetCurrentScript().Percentage == command.Percentage)
                {
                    sendProgress = true;
                }
                else if (_snapShot.GetCurrentScript().Percentage > command.Percentage)
                {
                    AddValidationFailure(new FluentValidation.Results.ValidationFailure("ExistingPercentageIsGreater", "Existing Percentage is greater then percentage to set") { ErrorCode = "ExistingPercentageIsGreater-1" });
                }
            }

            // An unchanged percentage ends the command here without an event.
            if (sendProgress)
            {
                ForceSuccessful = true;
                return;
            }

            if (!IsValid)
                return;

            var e = ToEvent<ScriptPercentageChanged>(command);
            e.ExperimentName = _snapShot.ExperimentName;
            e.VersionNumber = VersionNumber;
            e.CellGroupId = _snapShot.CellGroupId;
            e.ExperimentExecutionId = _snapShot.ExperimentExecutionId;
            e.CellTag = _snapShot.CellTag;
            e.ComposerId = _snapShot.GetCurrentScript().ComposerId;
            e.ComposerName = _snapShot.GetCurrentScript().ComposerName;
            e.ScriptId = _snapShot.GetCurrentScript().ScriptId;
            e.DeviceId = command.DeviceId;
            e.ChannelId = command.ChannelId;
            e.Percentage = command.Percentage;

            AddEvent(e);

            // Reads each script's Percentage, which the ScriptPercentageChanged hydrator sets from
            // the event just added, so this call must follow AddEvent.
            CheckCellPercentageChanged();
        }

        /// <summary>
        /// Records a connection matrix change, and only while the current script is Started.
        /// </summary>
        private void Process(ChangeConnectionMatrix command)
        {
            if ((_snapShot.GetCurrentScript() == null) || (_snapShot.GetCurrentScript().CurrentStatus != ScriptExecutionStatusEnum.Started))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("NoStartedScript", "No started Script found for Device") { ErrorCode = "NoStartedScript-1" });
            }

            if (!IsValid)
                return;

            var e = ToEvent<ConnectionMatrixChanged>(command);
            e.ExperimentExecutionId = _snapShot.ExperimentExecutionId;
            e.CellGroupId = _snapShot.CellGroupId;
            e.ComposerId = _snapShot.GetCurrentScript().ComposerId;
            // A missing nullable value becomes the default of its type in the event.
            e.ComposerStepMode = command.ComposerStepMode.GetValueOrDefault();
            e.Electrode1 = command.Electrode1.GetValueOrDefault();
            e.Electrode2 = command.Electrode2.GetValueOrDefault();
            e.ElectrodeR = command.ElectrodeR.GetValueOrDefault();

            AddEvent(e);
        }

        /// <summary>
        /// Deletes the channel once; a second delete fails validation because the deleted event's
        /// hydrator sets IsDeleted. If the snapshot is not complete, the execution is first stopped
        /// through the same path as a user stop. The cell is then forced to Idle, and the deleted
        /// event lists the measurement ids of every script.
        /// </summary>
        private void Process(DeleteExperimentExecutionChannel command)
        {
            if (_snapShot.IsDeleted)
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("AlreadyDeleted", "Executionchannel is already deleted") { ErrorCode = "Deleted-1" });
            }

            if (!IsValid)
                return;

            if (!_snapShot.IsComplete)
            {
                // Built from the snapshot and passed straight to PerformAbort. Because
                // IgnoreConcurrency is set, AbortCell copies the aggregate's version onto it.
                var stopCommand = new StopChannelExecutionUserRequest()
                {
                    AggregateId = command.AggregateId,
                    ChannelId = _snapShot.ChannelId,
                    DeviceId = _snapShot.DeviceId,
                    CorrelationId = command.CorrelationId,
                    IgnoreConcurrency = true,
                    IsValidated = true,
                };
                PerformAbort(stopCommand, CellExecutionStateChangedReason.User);
            }
            //  Force cell state to none because otherwise the cell stays sometimes running. Dunno where
            //  the bag is but this should prevent this case..
            SetCellState(CellExecutionStateEnum.Idle);
            var e = ToEvent<ExperimentExecutionChannelDeleted>(command);
            e.IgnoreConcurrency = true;
            e.ExperimentId = _snapShot.EventId;
            // Flattens the measurements of all scripts: two scripts holding 2 and 1 measurements
            // give three ids.
            e.MeasurementIds = new List<Guid>(_snapShot.Scripts.SelectMany(item => item.Measurements).Select(item => item.MeasurementId));
            AddEvent(e);
        }

        /// <summary>
        /// Single throws InvalidOperationException when no script, or more than one, has the
        /// command's ComposerId. If the script is not Started, the update only logs, sets
        /// ForceSuccessful and emits nothing.
        /// </summary>
        private void Process(UpdateCustomScriptExperimentExecutionChannel command)
        {
            var script = _snapShot.Scripts.Single(item => item.ComposerId == command.ComposerId);

            if (script.CurrentStatus != ScriptExecutionStatusEnum.Started)
            {
                Logger.LogInformation("Command: {CommandName}, AggregateId: {AggregateId}, Script {Name} is not running on cell {Cell}", command.GetType().GetFriendlyName(), command.AggregateId, script.ComposerName, _snapShot.CellTag);
                ForceSuccessful = true;
                return;
            }

            var ev = ToEvent<CustomScriptUpdatedExperimentExecutionChannel>(command);
            ev.ComposerId = command.ComposerId;
            ev.DeviceId = command.DeviceId;
            ev.ChannelId = command.ChannelId;
            ev.ExperimentId = command.ExperimentId;
            ev.CellGroupId = command.CellGroupId;
            ev.CustomScriptHash = command.CustomScriptHash;
            ev.CustomScriptBody = command.CustomScriptBody;
            AddEvent(ev);
        }

        /// <summary>
        /// Only the IsValid check guards this. The event copies its ids from the command and is
        /// marked IgnoreConcurrency.
        /// </summary>
        private void Process(CompleteScriptInit command)
        {
            if (!IsValid)
                return;

            var ev = ToEvent<ScriptInitCompleted>(command);
            ev.IgnoreConcurrency = true;
            ev.ComposerId = command.ComposerId;
            ev.ChannelId = command.ChannelId;
            ev.DeviceId = command.DeviceId;

            AddEvent(ev);
        }

        private void Process(SetLastErrorVisible command)
        {
            // Without a current script no log measurement is attached to the event. At most one
            // log measurement may exist per script, or SingleOrDefault throws.
            var logMeasurement = _snapShot.GetCurrentScript()?.Measurements.SingleOrDefault(item => item.IsLog);

            var ev = ToEvent<LastErrorLogVisible>(command);
            ev.ExperimentExecutionId = _snapShot.ExperimentExecutionId;

            if (logMeasurement != null)
            {
                ev.MeasurementId = logMeasurement.MeasurementId;
            }

            ev.ChannelId = _snapShot.ChannelId;
            ev.Message = command.Message;
            ev.Severity = command.Severity;
            ev.TimeFromHardware = command.TimeFromHardware;

            // The event carries one more than the snapshot's count, and the LastErrorLogVisible
            // hydrator adds one to the snapshot, so replay reaches the same total. With 2 errors
            // so far, the event carries 3.
            ev.NumberOfErrors = _snapShot.NumberOfErrors + 1;

            AddEvent(ev);
        }

        /// <summary>
        /// Attaches the current script's log measurement the same way SetLastErrorVisible does, but
        /// leaves the error count unchanged.
        /// </summary>
        private void Process(SetLastErrorHidden command)
        {
            var logMeasurement = _snapShot.GetCurrentScript()?.Measurements.SingleOrDefault(item => item.IsLog);

            var ev = ToEvent<LastErrorLogHidden>(command);
            ev.ExperimentExecutionId = _snapShot.ExperimentExecutionId;
            ev.ChannelId = _snapShot.ChannelId;

            if (logMeasurement != null)
            {
                ev.MeasurementId = logMeasurement.MeasurementId;

            }

            AddEvent(ev);
        }

        /// <summary>
        /// Applies a script state change. LastStatus and CurrentStatus both take the new state, and
        /// the script becomes current: CurrentScriptId holds a ComposerId, even though the script
        /// is matched here by ScriptId.
        /// </summary>
        private void Hydrate(StateChangedScriptExecution @event)
        {
            var script = _snapShot.Scripts.Single(item => item.ScriptId == @event.ScriptId);
            script.LastStatus = @event.State;
            script.CurrentStatus = @event.State;

            _snapShot.CurrentScriptId = script.ComposerId;
        }

        /// <summary>
        /// Stores only the file name and id. The script is matched by ScriptId, and Single throws
        /// if there is no match.
        /// </summary>
        private void Hydrate(MeasurementPrepared @event)
        {
            var script = _snapShot.Scripts.Single(item => item.ScriptId == @event.ScriptId);

            script.Measurements.Add(new MeasurementEntity { FileName = @event.FileName, MeasurementId = @event.MeasurementId });
        }

        /// <summary>
        /// The field list event changes no snapshot state.
        /// </summary>
        private void Hydrate(FieldListForMeasurementPrepared @event)
        {
        }

        /// <summary>
        /// WasComplete records the completion flag last announced, so CheckMeasurementStateChanged
        /// emits again only when IsComplete differs from it.
        /// </summary>
        private void Hydrate(StateChangedMeasurementExecution @event)
        {
            var script = _snapShot.Scripts.Single(item => item.ScriptId == @event.ScriptId);
            var measurement = script.Measurements.Single(item => item.MeasurementId == @event.MeasurementId);
            measurement.WasComplete = @event.IsStopped;
        }

        private void Hydrate(ScriptPercentageChanged @event)
        {
            var script = _snapShot.Scripts.Single(item => item.ScriptId == @event.ScriptId);
            script.Percentage = @event.Percentage;
        }

        /// <summary>
        /// Stores the cell average that CheckCellPercentageChanged compares against.
        /// </summary>
        private void Hydrate(CellPercentageChanged @event)
        {
            _snapShot.Percentage = @event.Percentage;
        }

        private void Hydrate(LastErrorLogVisible @event)
        {
            _snapShot.NumberOfErrors += 1;
        }

        /// <summary>
        /// Builds the script list from scratch. Every script starts Waiting with an empty
        /// measurement list and 0 percent, and the cell starts Idle.
        /// </summary>
        private void Hydrate(ExperimentExecutionChannelStarted @event)
        {
            _snapShot.Scripts = (from script in @event.Scripts
                                 select new ScriptEntity
                                 {
                                     ComposerId = script.ComposerId,
                                     ComposerName = script.ComposerName,
                                     ScriptId = script.ScriptId,
                                     PositionInList = script.PositionInList,
                                     Measurements = new List<MeasurementEntity>(),
                                     Percentage = 0,
                                     CurrentStatus = ScriptExecutionStatusEnum.Waiting,
                                     LastStatus = ScriptExecutionStatusEnum.Waiting

                                 })
                                .ToList();
            _snapShot.CellTag = @event.CellTag;
            _snapShot.ChannelId = @event.ChannelId;
            _snapShot.DeviceId = @event.DeviceId;
            _snapShot.CurrentState = CellExecutionStateEnum.Idle;
            _snapShot.CellGroupId = @event.CellGroupId;
            _snapShot.ExperimentExecutionId = @event.ExperimentExecutionId;
            _snapShot.ExperimentName = @event.ExperimentName;
            _snapShot.CellGroupName = @event.CellGroupName;
            _snapShot.Electrode1Weight = @event.Electrode1Weight;
            _snapShot.Electrode2Weight = @event.Electrode2Weight;
            _snapShot.ChannelName = @event.ChannelName;
            _snapShot.DeviceName = @event.DeviceName;
            _snapShot.HardwareDataReductionEnabled = @event.HardwareDataReductionEnabled;
        }

        private void Hydrate(StateChangedCellExecution @event)
        {
            _snapShot.CurrentState = @event.State;
        }

        /// <summary>
        /// Marks the channel deleted, which makes a later DeleteExperimentExecutionChannel fail
        /// validation.
        /// </summary>
        private void Hydrate(ExperimentExecutionChannelDeleted obj)
        {
            _snapShot.IsDeleted = true;
        }

        /// <summary>
        /// Rejects a command only when the cell is Idle and no script is Waiting or
        /// PrepareForStart. In every other case it goes to ExecuteCommand, where a transition that
        /// does not fit the state throws. A null command is treated as ErrorOccured.
        /// </summary>
        private void PerformCommandOnCell(ExecuteCellCommand command)
        {
            var scriptsToRunAvailable = ScriptsToRunAvailable();

            Logger.LogTrace("Trying to Change State on Cell. CurrentState : {CurrentState}. ScriptsToRunAvailable : {ScriptsToRunAvailable}", _snapShot.CurrentState, scriptsToRunAvailable);

            if ((_snapShot.CurrentState == CellExecutionStateEnum.Idle) && (!scriptsToRunAvailable))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("No more Scripts to Execute", "No more Scripts to Execute") { ErrorCode = "NoMoreScripts-1" });
            }

            if (!IsValid)
                return;

            if (command.IgnoreConcurrency)
                command.VersionNumber = VersionNumber;

            if (!ExecuteCommand(command.Command ?? CellExecutionCommandEnum.ErrorOccured))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("Invalid State", "An not perform 'Next' on Current State") { ErrorCode = "InvalidState-1" });
            }
        }

        /// <summary>
        /// Calls the Try method for the command. Each Try method throws ArgumentOutOfRangeException
        /// when the current state does not allow the command. That exception, or the one raised for
        /// an unknown command, is rethrown with the command and current state in its message. The
        /// method returns true whenever it returns normally.
        /// </summary>
        private bool ExecuteCommand(CellExecutionCommandEnum command)
        {
            try
            {
                switch (command)
                {
                    case CellExecutionCommandEnum.StartScript:
                        TryStartScript();
                        break;

                    case CellExecutionCommandEnum.Stop:
                        TryStopScript();
                        break;

                    case CellExecutionCommandEnum.Finish:
                        TryFinishScript();
                        break;

                    case CellExecutionCommandEnum.Abort:
                        TryAbortScript();
                        break;

                    case CellExecutionCommandEnum.ErrorOccured:
                        TryHandleError();
                        break;

                    case CellExecutionCommandEnum.ResetByChannel:
                        TryHandleResetByChannel();
                        break;

                    case CellExecutionCommandEnum.ScriptStartedByChannel:
                        TryHandleStartedByChannel();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(command), command, null);
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new ArgumentOutOfRangeException($"Can not apply {command} to {_snapShot.CurrentState}", ex);
            }

            return true;
        }

        /// <summary>
        /// Valid only from Idle. It selects the next waiting script, then puts the cell into
        /// StartingWithReset.
        /// </summary>
        private void TryStartScript()
        {
            if (_snapShot.CurrentState == CellExecutionStateEnum.Idle)
            {
                SetNextScriptToPrepareForStart();
                SetCellState(CellExecutionStateEnum.StartingWithReset);
            }
            else
                throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Valid only in StartingWithScript. The script is usually already Started from the reset
        /// step; SetScriptState then emits nothing, and only the cell moves to ScriptRunning.
        /// </summary>
        private void TryHandleStartedByChannel()
        {
            if (_snapShot.CurrentState == CellExecutionStateEnum.StartingWithScript)
            {
                SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Started);
                SetCellState(CellExecutionStateEnum.ScriptRunning);
            }
            else
                throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The channel's reset confirms whichever transition is pending. StartingWithReset moves on
        /// to StartingWithScript with the script Started. Stopping ends with the script Stopped and
        /// the cell Idle, Aborting with the script Aborted and the cell Idle. Any other state
        /// throws.
        /// </summary>
        private void TryHandleResetByChannel()
        {
            if (_snapShot.GetCurrentScript() == null)
            {
                Logger.LogWarning("No running script to handle reset");
            }

            switch (_snapShot.CurrentState)
            {
                case CellExecutionStateEnum.StartingWithReset:
                    SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Started);

                    SetCellState(CellExecutionStateEnum.StartingWithScript);
                    break;

                case CellExecutionStateEnum.Stopping:
                    SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Stopped);
                    SetCellState(CellExecutionStateEnum.Idle);
                    break;

                case CellExecutionStateEnum.Aborting:
                    SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Aborted);
                    SetCellState(CellExecutionStateEnum.Idle);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// ErrorOccured from Aborting or UnrecoverableError only returns the cell to Idle. From any
        /// other listed state it runs a full abort, and an unlisted state throws.
        /// </summary>
        private void TryHandleError()
        {
            switch (_snapShot.CurrentState)
            {
                case CellExecutionStateEnum.Aborting:
                case CellExecutionStateEnum.UnrecoverableError:
                    SetCellState(CellExecutionStateEnum.Idle);
                    break;

                case CellExecutionStateEnum.Idle:
                case CellExecutionStateEnum.StartingWithReset:
                case CellExecutionStateEnum.StartingWithScript:
                case CellExecutionStateEnum.Finishing:
                case CellExecutionStateEnum.Stopping:
                case CellExecutionStateEnum.ScriptRunning:
                    TryAbortScript();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Aborts the current script and passes the cell through Aborting to Idle. It then aborts
        /// each remaining unfinished script the same way, each with its own Aborting and Idle cell
        /// events. No script is current afterwards.
        /// </summary>
        private void TryAbortScript()
        {
            if (_snapShot.GetCurrentScript() != null)
            {
                SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Aborted);
            }

            SetCellState(CellExecutionStateEnum.Aborting);
            SetCellState(CellExecutionStateEnum.Idle);

            // The explicit Aborted, Ended and Stopped filter, together with the
            // IsCompletedInAnyWay check inside, decides which scripts still need aborting.
            foreach (var script in _snapShot.Scripts.Where(i => i.CurrentStatus != ScriptExecutionStatusEnum.Aborted && i.CurrentStatus != ScriptExecutionStatusEnum.Ended && i.CurrentStatus != ScriptExecutionStatusEnum.Stopped))
            {
                Logger.LogInformation("Aborting script:  {ComposerId}, status: {CurrentStatus}", script.ComposerId, script.CurrentStatus);

                if (!script.CurrentStatus.IsCompletedInAnyWay())
                {
                    // CurrentScriptId points at the script being aborted while its events are
                    // emitted.
                    _snapShot.CurrentScriptId = script.ComposerId;
                    SetScriptState(script, ScriptExecutionStatusEnum.Aborted);
                    SetCellState(CellExecutionStateEnum.Aborting);
                    SetCellState(CellExecutionStateEnum.Idle);
                }
            }

            // Cleared after the loop, so no script stays current after an abort.
            _snapShot.CurrentScriptId = null;
        }

        /// <summary>
        /// Valid only in ScriptRunning. It ends the current script, passes the cell through
        /// Finishing to Idle, and starts the next script at once if one is still Waiting. Example
        /// with two scripts: finishing the first reports Idle with SimpleState None, then
        /// TryStartScript moves to StartingWithReset. Finishing the second reports Idle with
        /// SimpleState Stopped.
        /// </summary>
        private void TryFinishScript()
        {
            if (_snapShot.CurrentState == CellExecutionStateEnum.ScriptRunning)
            {
                var currentScript = _snapShot.GetCurrentScript();
                if (currentScript != null)
                {
                    Logger.LogDebug("Setting Script to Finished");
                    SetScriptState(currentScript, ScriptExecutionStatusEnum.Ended);

                    SetCellState(CellExecutionStateEnum.Finishing);

                    SetCellState(CellExecutionStateEnum.Idle);

                    if (HasAnotherScriptToRun())
                    {
                        //  Run next script
                        TryStartScript();
                        return;
                    }
                }
                else
                {
                    Logger.LogError("CurrentScript = Null");
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A stop marks the current script and every unfinished script Stopped, each with its own
        /// Stopping and Idle cell events. Unlike an abort, it does not clear the current script
        /// afterwards.
        /// </summary>
        private void TryStopScript()
        {
            if (_snapShot.GetCurrentScript() != null)
            {
                SetScriptState(_snapShot.GetCurrentScript(), ScriptExecutionStatusEnum.Stopped);
            }
            SetCellState(CellExecutionStateEnum.Stopping);

            SetCellState(CellExecutionStateEnum.Idle);

            foreach (var script in _snapShot.Scripts.Where(i => !i.CurrentStatus.IsCompletedInAnyWay()))
            {
                _snapShot.CurrentScriptId = script.ComposerId;
                SetScriptState(script, ScriptExecutionStatusEnum.Stopped);
                SetCellState(CellExecutionStateEnum.Stopping);
                SetCellState(CellExecutionStateEnum.Idle);
            }
        }

        /// <summary>
        /// True when at least one script is Waiting; the ordering does not change the answer.
        /// </summary>
        public bool HasAnotherScriptToRun()
        {
            return _snapShot.Scripts.OrderBy(item => item.PositionInList).FirstOrDefault(item => item.CurrentStatus == ScriptExecutionStatusEnum.Waiting) != null;
        }

        /// <summary>
        /// Picks the Waiting script with the lowest PositionInList: with position 1 Ended, 2
        /// Waiting and 3 Waiting, it picks position 2. If no script is waiting, it logs a warning
        /// and leaves the current script unchanged.
        /// </summary>
        public void SetNextScriptToPrepareForStart()
        {
            Logger.LogDebug("Setting Script to PrepareForStart");

            var script = _snapShot.Scripts.OrderBy(item => item.PositionInList).FirstOrDefault(item => item.CurrentStatus == ScriptExecutionStatusEnum.Waiting);

            if (script == null)
            {
                Logger.LogWarning("No script found that is in waiting state");
                return;
            }

            _snapShot.CurrentScriptId = script.ComposerId;
            SetScriptState(script, ScriptExecutionStatusEnum.PrepareForStart);
        }

        /// <summary>
        /// Counts PrepareForStart as still to run, so a selected but unstarted script still lets
        /// PerformCommandOnCell accept a command while the cell is Idle.
        /// </summary>
        public bool ScriptsToRunAvailable()
        {
            return _snapShot.Scripts.Any(item => (item.CurrentStatus == ScriptExecutionStatusEnum.Waiting) || (item.CurrentStatus == ScriptExecutionStatusEnum.PrepareForStart));
        }

        /// <summary>
        /// True when every script is completed in any way. As with All, it is also true for an
        /// empty script list.
        /// </summary>
        public bool AllScriptsAbortedOrEnded()
        {
            return _snapShot.Scripts.All(item => item.CurrentStatus.IsCompletedInAnyWay());
        }

        /// <summary>
        /// Adds a log measurement event for the script, named log.txt, with a fresh id and
        /// IsLogfile set.
        /// </summary>
        private void CreateLogMeasurement(ScriptEntity script)
        {
            var ev = new MeasurementToCellAdded
            {
                ExperimentName = _snapShot.ExperimentName,
                CellGroupId = _snapShot.CellGroupId,
                CellGroupName = _snapShot.CellGroupName,
                ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                CellTag = _snapShot.CellTag,
                FieldListId = Guid.Empty,
                FileName = "log.txt",
                MeasurementId = Guid.NewGuid(),
                ComposerId = script.ComposerId,
                ComposerName = script.ComposerName,
                ScriptId = script.ScriptId,
                DeviceId = _snapShot.DeviceId,
                ChannelId = _snapShot.ChannelId,
                IsLogfile = true,
            };
            AddEvent(ev);
        }

        /// <summary>
        /// Does nothing if validation has already failed. Maps the reason to a cell command: User
        /// and Normal stop, Error and ChannelRemoval abort, and CellRemoval goes through error
        /// handling.
        /// </summary>
        private void PerformAbort<T>(T command, CellExecutionStateChangedReason reason) where T : CommandBase, Validators.Components.IAbortChannelCommand
        {

            if (!IsValid)
                return;

            CellExecutionCommandEnum cellExecutionCommand;
            switch (reason)
            {
                case CellExecutionStateChangedReason.User:
                    cellExecutionCommand = CellExecutionCommandEnum.Stop;
                    break;

                case CellExecutionStateChangedReason.Error:
                case CellExecutionStateChangedReason.ChannelRemoval:
                    cellExecutionCommand = CellExecutionCommandEnum.Abort;
                    break;

                case CellExecutionStateChangedReason.CellRemoval:
                    cellExecutionCommand = CellExecutionCommandEnum.ErrorOccured;
                    break;

                case CellExecutionStateChangedReason.Normal:
                    cellExecutionCommand = CellExecutionCommandEnum.Stop;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }

            AbortCell(command, cellExecutionCommand);
        }

        /// <summary>
        /// Runs the cell transition first. Then, for a command that ignores concurrency, it copies
        /// the aggregate's version onto the command after the transition's events were added.
        /// </summary>
        private void AbortCell<T>(T command, CellExecutionCommandEnum cellExecutionCommand) where T : CommandBase
        {
            if (!ExecuteCommand(cellExecutionCommand))
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure("Invalid State", "An not perform 'Reset' on Current State") { ErrorCode = "InvalidState-1" });
                return;
            }

            if (command.IgnoreConcurrency)
                command.VersionNumber = VersionNumber;
        }

        /// <summary>
        /// The cell percentage is the mean of the script percentages. Example with three scripts at
        /// 100, 50 and 0: the sum is 150 and the cell is at 50. A zero sum skips the division,
        /// which also covers an empty script list. An event is added only when the value differs
        /// from the stored one.
        /// </summary>
        private void CheckCellPercentageChanged()
        {
            decimal percentage = 0;
            var percentageSum = _snapShot.Scripts.Sum(item => item.Percentage);
            if (percentageSum > 0)
            {
                percentage = percentageSum / _snapShot.Scripts.Count;
            }

            if (percentage != _snapShot.Percentage)
            {
                var ev = new CellPercentageChanged
                {
                    Percentage = percentage,
                    CellTag = _snapShot.CellTag,
                    ChannelId = _snapShot.ChannelId,
                    DeviceId = _snapShot.DeviceId,
                    ExperimentName = _snapShot.ExperimentName,
                    CellGroupId = _snapShot.CellGroupId,
                    ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                };
                AddEvent(ev);
            }
        }

        /// <summary>
        /// Emits a measurement state change only when IsComplete differs from WasComplete, which
        /// this event's hydrator updates.
        /// </summary>
        private void CheckMeasurementStateChanged(ScriptEntity script, MeasurementEntity measurement)
        {
            if (measurement.IsComplete == measurement.WasComplete)
                return;

            var ev = new StateChangedMeasurementExecution
            {
                CellGroupId = _snapShot.CellGroupId,
                ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                ChannelId = _snapShot.ChannelId,
                DeviceId = _snapShot.DeviceId,
                ComposerId = script.ComposerId,
                ScriptId = script.ScriptId,
                MeasurementId = measurement.MeasurementId,
                IsStopped = measurement.IsComplete,
                FileName = measurement.FileName
            };
            AddEvent(ev);

            Logger.LogDebug("CheckMeasurementStateChanged, Measurement id: {Id}, Complete-State: {MeasurementState}", measurement.MeasurementId, measurement.IsComplete);

        }


        /// <summary>
        /// Changes the script status in place and announces it; an unchanged status emits nothing.
        /// A completed status first reports the script at 100 percent, which can also update the
        /// cell average, and then reports the state change.
        /// </summary>
        private void SetScriptState(ScriptEntity script, ScriptExecutionStatusEnum status)
        {
            if (script.CurrentStatus == status)
                return;

            script.CurrentStatus = status;

            if (status.IsCompletedInAnyWay())
            {
                SendScriptPercentage(script);
            }

            SendScriptStateChanged(script);
        }

        /// <summary>
        /// After the script event, each of the script's measurements is checked, so any measurement
        /// whose completion changed gets its own event.
        /// </summary>
        private void SendScriptStateChanged(ScriptEntity script)
        {
            var ev = new StateChangedScriptExecution
            {
                CellGroupId = _snapShot.CellGroupId,
                ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                ChannelId = _snapShot.ChannelId,
                DeviceId = _snapShot.DeviceId,
                ComposerId = script.ComposerId,
                ScriptId = script.ScriptId,
                State = script.CurrentStatus,
                PositionInList = script.PositionInList,
                CellTag = _snapShot.CellTag,
                ChannelName = _snapShot.ChannelName,
                DeviceName = _snapShot.DeviceName,
            };
            AddEvent(ev);

            Logger.LogDebug("Script State Changed to {ScriptState}, Script.Measurements.Count: {Count}", script.CurrentStatus, script.Measurements.Count);

            foreach (var measurement in script.Measurements)
            {
                CheckMeasurementStateChanged(script, measurement);
            }
        }


        /// <summary>
        /// Changes the cell state in place and emits an event only on a real change. The
        /// Stopping/Idle and Aborting/Idle pairs in the Try methods therefore each produce two
        /// events.
        /// </summary>
        private void SetCellState(CellExecutionStateEnum newState)
        {
            if (_snapShot.CurrentState != newState)
            {
                _snapShot.CurrentState = newState;
                SendCellStateChanged();
            }
        }

        /// <summary>
        /// Builds the cell event from the state already written to the snapshot, adding a coarse
        /// SimpleState. Idle is reported as Stopped when scripts exist and none is Waiting, and as
        /// None otherwise. A state not mapped below throws.
        /// </summary>
        private void SendCellStateChanged()
        {
            var ev = new StateChangedCellExecution
            {
                CellGroupId = _snapShot.CellGroupId,
                ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                ChannelId = _snapShot.ChannelId,
                CellTag = _snapShot.CellTag,
                DeviceId = _snapShot.DeviceId,
                State = _snapShot.CurrentState,
                ComposerId = _snapShot.GetCurrentScript()?.ComposerId ?? Guid.Empty,
                WaitingScriptsAvailable = ScriptsToRunAvailable()
            };

            Logger.LogInformation(" >>> {CellTag}, sending new StateChangedCellExecution,  _snapShot.CurrentState:{CurrentState}", _snapShot.CellTag, _snapShot.CurrentState);

            switch (_snapShot.CurrentState)
            {
                case CellExecutionStateEnum.StartingWithReset:
                case CellExecutionStateEnum.StartingWithScript:
                    ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Starting;
                    break;
                case CellExecutionStateEnum.Finishing:
                case CellExecutionStateEnum.Stopping:
                case CellExecutionStateEnum.Aborting:
                    ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Stopping;
                    break;
                case CellExecutionStateEnum.ScriptRunning:
                    ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Started;
                    break;
                case CellExecutionStateEnum.UnrecoverableError:
                    ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Stopped;
                    break;
                case CellExecutionStateEnum.Idle:
                    if (_snapShot.Scripts.Any() && !HasAnotherScriptToRun())
                    {
                        ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.Stopped;
                    }
                    else
                    {
                        ev.SimpleState = Aggregates.ExperimentExecutions.Aggregate.ExperimentExecutionSimpleState.None;
                    }
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            AddEvent(ev);

            Logger.LogDebug("Experiment Cell State Changed to {CellState}, waiting scripts: {WaitingScripts}, State: {State}, AllScriptsAbortedOrEnded: {ScriptsAborted}", _snapShot.CurrentState, ev.WaitingScriptsAvailable, ev.SimpleState, AllScriptsAbortedOrEnded());
        }


        /// <summary>
        /// Reports a script's progress directly, without the AddScriptProgress checks.
        /// SetScriptState calls it with the default of 100 when a script completes, and the cell
        /// average is then recomputed.
        /// </summary>
        private void SendScriptPercentage(ScriptEntity script, int percent = 100)
        {
            var ev = new ScriptPercentageChanged()
            {
                ExperimentName = _snapShot.ExperimentName,
                ExperimentExecutionId = _snapShot.ExperimentExecutionId,
                CellGroupId = _snapShot.CellGroupId,
                CellTag = _snapShot.CellTag,
                ComposerId = script.ComposerId,
                ComposerName = script.ComposerName,
                ScriptId = script.ScriptId,
                DeviceId = _snapShot.DeviceId,
                ChannelId = _snapShot.ChannelId,
                Percentage = percent,

            };

            AddEvent(ev);

            CheckCellPercentageChanged();
        }
    }
}
