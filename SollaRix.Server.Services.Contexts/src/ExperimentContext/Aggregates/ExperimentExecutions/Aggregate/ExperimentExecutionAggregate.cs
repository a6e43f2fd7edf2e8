/*
 * Holds the event-sourced state of one experiment run. Commands become events, and six event types
 * are replayed into an ExperimentExecutionSnapshot that holds groups, cells, states and
 * percentages. The private constructor maps each command type to a Process overload and each of
 * these events to a Hydrate overload, so both public constructors depend on it running first. A
 * new run is built from CreateExperimentExecution and starts in Starting; later commands read the
 * snapshot to check cell ids and fill in their events. Changes cascade: a cell state change can
 * add a group state change and then an experiment state change, and a cell percentage change can
 * add an experiment percentage change.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate.Validators.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate
{
    public class ExperimentExecutionAggregate : AggregateBase
    {
        /// <summary>
        /// Typed view of the snapshot. The Snapshot property reads and writes this field, so both
        /// refer to the same object.
        /// </summary>
        private ExperimentExecutionSnapshot _snapShot;

        /// <summary>
        /// Runs before either public constructor. Only the six event types registered below have
        /// hydrators; the other events the Process methods add are not in this list.
        /// </summary>
        private ExperimentExecutionAggregate(ILogger logger) : base(logger)
        {
            _snapShot = CreateSnapshot<ExperimentExecutionSnapshot>();

            RegisterProcessor<AbortAllExecution>(Process);
            RegisterProcessor<AbortCellExecution>(Process);
            RegisterProcessor<DeleteExecution>(Process);
            RegisterProcessor<ChangeCellPercentage>(Process);
            RegisterProcessor<ChangeCellState>(Process);
            RegisterProcessor<TriggerRebuildAllSeries>(Process);
            RegisterProcessor<DeleteMeasurementLog>(Process);
            RegisterProcessor<UpdateCustomScriptExperimentExecution>(Process);

            RegisterHydrator<ExperimentExecutionCreated>(Hydrate);
            RegisterHydrator<StateChangedExperimentExecution>(Hydrate);
            RegisterHydrator<StateChangedCellGroupExecution>(Hydrate);
            RegisterHydrator<CellStateChanged>(Hydrate);
            RegisterHydrator<CellPercentageChanged>(Hydrate);
            RegisterHydrator<ExperimentPercentageChanged>(Hydrate);
        }

        /// <summary>
        /// Rebuilds an existing run by replaying stored events through the hydrators registered in
        /// the private constructor.
        /// </summary>
        public ExperimentExecutionAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger)
            => HydrateWith(events);

        /// <summary>
        /// Creates a new run. If the command validations fail, it returns before any event is
        /// added.
        /// </summary>
        public ExperimentExecutionAggregate(CreateExperimentExecution command, ILogger logger) : this(logger)
        {
            AddCommandValidations(command);

            if (!IsValid)
            {
                return;
            }

            var @event = ToEvent<ExperimentExecutionCreated>(command);

            @event.ExperimentName = command.ExperimentName;
            @event.ExperimentRefId = command.ExperimentRefId;
            @event.ExperimentCreated = command.ExperimentCreated;
            @event.HardwareDataReductionEnabled = command.HardwareDataReductionEnabled;

            // Copies the nested groups, cells and scripts into event objects. ToList at each level
            // means the event holds lists, not deferred queries over the command.
            @event.CellGroups = command.CellGroups
                .Select(cellGroup => new CellGroupCreated
                {
                    CellGroupId = cellGroup.CellGroupId,
                    CellGroupName = cellGroup.CellGroupName,
                    Cells = cellGroup.Cells.Select(cell => new CellCreated
                    {
                        ExperimentCellId = cell.ExperimentCellId,
                        ChannelId = cell.ChannelId,
                        DeviceId = cell.DeviceId,
                        CellTag = cell.CellTag,
                        DeviceName = cell.DeviceName,
                        ChannelName = cell.ChannelName,
                        Electrode1Weight = cell.Electrode1Weight,
                        Electrode2Weight = cell.Electrode2Weight,
                        Scripts = cell.Scripts.Select(createScript => new ScriptCreated
                        {
                            ComposerId = createScript.ComposerId,
                            IsComplete = createScript.IsComplete,
                            ScriptId = createScript.ScriptId,
                            PositionInList = createScript.PositionInList,
                            ComposerName = createScript.ComposerName,
                            ScriptType = createScript.ScriptType
                        }).ToList()
                    }).ToList()
                }).ToList();

            AddEvent(@event);

            // The Starting state event is built from the created event, not from the command, and
            // is added after it.
            var changeState = ToEvent<StateChangedExperimentExecution>(@event);

            changeState.State = ExperimentExecutionSimpleState.Starting;

            AddEvent(changeState);
        }

        public override ISnapshot Snapshot
        {
            get => _snapShot;
            // The cast throws InvalidCastException if a snapshot of another type is assigned.
            protected set => _snapShot = (ExperimentExecutionSnapshot)value;
        }

        private void Process(TriggerRebuildAllSeries command)
        {
            var @event = ToEvent<AllSeriesRebuildTriggered>(command);

            AddEvent(@event);
        }

        private void Process(DeleteExecution command)
        {
            // For a Stopped run the command itself is the source of the deletion event. Otherwise
            // AbortAll first adds AllExecutionAborted, and the object that AddEvent returns
            // becomes that source.
            ICommunicationObject obj = command;
            if (_snapShot.State != ExperimentExecutionSimpleState.Stopped)
                obj = AbortAll(command);

            var @event = ToEvent<ExecutionDeleted>(obj);

            // Lists every cell id across all groups. For example, groups with 2 and 3 cells give 5
            // ids.
            @event.ExperimentExecutionChannelIds = _snapShot.CellGroups
                .SelectMany(item => item.Cells)
                .Select(item => item.ExperimentCellId)
                .ToList();

            AddEvent(@event);
        }

        private void Process(AbortAllExecution command) => AbortAll(command);

        private void Process(AbortCellExecution command)
        {
            var @event = ToEvent<CellExecutionAborted>(command);

            @event.ExperimentCellId = command.ExperimentCellId;

            AddEvent(@event);
        }

        private void Process(ChangeCellPercentage command)
        {
            this.AddErrorIfExperimentCellIdDoesNotExist(command);

            if (!IsValid)
            {
                return;
            }

            // The validation above guarantees that at least one group holds the cell. Single
            // throws InvalidOperationException if more than one does.
            var groupEntity = _snapShot.CellGroups
                .Single(item => item.Cells.Any(cell => cell.ExperimentCellId == command.ExperimentCellId));

            var @event = ToEvent<CellPercentageChanged>(command);

            @event.Percentage = command.Percentage;
            @event.ExperimentCellId = command.ExperimentCellId;
            @event.CellGroupId = groupEntity.CellGroupId;

            AddEvent(@event);

            // Recomputes the average for the whole experiment from the snapshot's cell percentages
            // as they stand after this event is added.
            CheckExperimentPercentage(@event);
        }

        private void Process(ChangeCellState command)
        {
            this.AddErrorIfExperimentCellIdDoesNotExist(command);

            if (!IsValid)
            {
                return;
            }

            // The null-conditional only matters if no cell matches, and the validation above rules
            // that out.
            var currentCellState = _snapShot.CellGroups
                .SelectMany(j => j.Cells.Where(i => i.ExperimentCellId == command.ExperimentCellId))
                .FirstOrDefault()?.State;

            // Repeating the current state adds no event and no cascade; the command sets
            // ForceSuccessful and ends here.
            if (currentCellState == command.State)
            {
                ForceSuccessful = true;

                return;
            }

            var groupEntity = _snapShot.CellGroups
                .Single(item => item.Cells.Any(cellEntity => cellEntity.ExperimentCellId == command.ExperimentCellId));

            var @event = ToEvent<CellStateChanged>(command);

            @event.State = command.State;
            @event.CellGroupId = groupEntity.CellGroupId;
            @event.ExperimentCellId = command.ExperimentCellId;

            AddEvent(@event);

            Logger.LogInformation(" >>> Experiment Execution: Cell State Changed: {State}", @event.State);

            // May add StateChangedCellGroupExecution and then StateChangedExperimentExecution,
            // both built from this cell event.
            CheckCellGroupStateChanged(@event, groupEntity);
        }

        private void Process(DeleteMeasurementLog command)
        {
            var @event = ToEvent<MeasurementLogDeleted>(command);

            @event.ChannelId = command.ChannelId;
            @event.LogMeasurementId = command.LogMeasurementId;

            AddEvent(@event);
        }

        private void Process(UpdateCustomScriptExperimentExecution command)
        {
            // No group validation runs first, so an unknown or duplicated CellGroupId makes Single
            // throw InvalidOperationException.
            var cells = _snapShot.CellGroups.Single(cellGroupEntity => cellGroupEntity.CellGroupId == command.CellGroupId).Cells;

            var @event = ToEvent<CustomScriptUpdatedExperimentExecution>(command);

            @event.ComposerId = command.ComposerId;
            @event.CustomScriptHash = command.CustomScriptHash;
            @event.CustomScriptBody = command.CustomScriptBody;
            // ExperimentId is taken from the command's aggregate id.
            @event.ExperimentId = command.AggregateId;
            @event.CellGroupId = command.CellGroupId;
            @event.Cells = cells.Select(cellEntity => new CustomScriptCells
            {
                ExperimentCellId = cellEntity.ExperimentCellId,
                ChannelId = cellEntity.ChannelId,
                DeviceId = cellEntity.DeviceId
            }).ToList();

            AddEvent(@event);
        }

        /// <summary>
        /// Keeps only the experiment name, the group ids and each cell's ids, channel, device and
        /// tag. Names, weights and scripts in the event are not stored in the snapshot.
        /// </summary>
        private void Hydrate(ExperimentExecutionCreated @event)
        {
            _snapShot.ExperimentName = @event.ExperimentName;

            foreach (var cellGroup in @event.CellGroups)
            {
                _snapShot.CellGroups.Add(new CellGroupEntity
                {
                    CellGroupId = cellGroup.CellGroupId,
                    Cells = cellGroup.Cells.Select(cell => new CellEntity(@event.AggregateId, cellGroup.CellGroupId, cell.ExperimentCellId)
                    {
                        ChannelId = cell.ChannelId,
                        DeviceId = cell.DeviceId,
                        CellTag = cell.CellTag,
                        CellGroupId = cellGroup.CellGroupId
                    }).ToList()
                });
            }
        }

        /// <summary>
        /// These hydrators find their target with Single, so a group or cell id that is missing or
        /// duplicated throws during replay.
        /// </summary>
        private void Hydrate(StateChangedCellGroupExecution @event) => _snapShot.CellGroups
                .Single(item => item.CellGroupId == @event.CellGroupId).State = @event.State;

        private void Hydrate(CellPercentageChanged @event) => _snapShot.CellGroups
                .Single(item => item.CellGroupId == @event.CellGroupId).Cells
                .Single(item => item.ExperimentCellId == @event.ExperimentCellId).Percentage = @event.Percentage;

        private void Hydrate(ExperimentPercentageChanged @event) => _snapShot.Percentage = @event.Percentage;

        private void Hydrate(CellStateChanged @event) => _snapShot.CellGroups
                .Single(item => item.CellGroupId == @event.CellGroupId).Cells
                .Single(item=>item.ExperimentCellId == @event.ExperimentCellId).State = @event.State;

        private void Hydrate(StateChangedExperimentExecution @event) => _snapShot.State = @event.State;

        /// <summary>
        /// Shared by AbortAllExecution and DeleteExecution. The abort event lists every cell id in
        /// the snapshot, and the AddEvent result is returned so a caller can build further events
        /// from it.
        /// </summary>
        private ICommunicationObject AbortAll(ICommunicationObject @object)
        {
            var @event = ToEvent<AllExecutionAborted>(@object);

            @event.CellsToAbort = _snapShot.CellGroups
                .SelectMany(item => item.Cells)
                .Select(cell => cell.ExperimentCellId)
                .ToList();

            return AddEvent(@event);
        }

        /// <summary>
        /// Adds a Cell-16 error when no group holds the command's cell id. Callers then check
        /// IsValid and stop before they look up the cell.
        /// </summary>
        private void AddErrorIfExperimentCellIdDoesNotExist<T>(T command) where T : IExperimentCellId
        {
            if (_snapShot.CellGroups.Any(item=>item.Cells.Any(cell=>cell.ExperimentCellId == command.ExperimentCellId)))
            {
                return;
            }

            AddValidationFailure(new ValidationFailure(nameof(IExperimentCellId.ExperimentCellId), $"Cell with ExperimentCellId {command.ExperimentCellId} not found")
            {
                ErrorCode = "Cell-16",
                Severity = Severity.Error
            });
        }

        /// <summary>
        /// Averages over every cell of every group, not per group. For example, cells at 100, 50
        /// and 0 give 150 / 3 = 50. If the snapshot already shows 50, no event is added.
        /// </summary>
        private void CheckExperimentPercentage(ICommunicationObject previousEvent)
        {
            var matrix = _snapShot.CellGroups
                .SelectMany(item => item.Cells, (group, cell) => new
                {
                    group,
                    cell
                })
                .ToList();
            
            var total = matrix.Count;

            // With no cells there is nothing to average, and returning here avoids a division by
            // zero.
            if (total <= 0) return;

            var newPercentage = matrix.Sum(x => x.cell.Percentage) / total;

            if (newPercentage == _snapShot.Percentage) return;

            var @event = ToEvent<ExperimentPercentageChanged>(previousEvent);

            @event.ExperimentName = _snapShot.ExperimentName;
            @event.ExperimentId = _snapShot.AggregateId;
            @event.Percentage = newPercentage;

            AddEvent(@event);
        }

        private void CheckCellGroupStateChanged(ICommunicationObject @object, CellGroupEntity cellGroup)
        {
            // The group's state is recomputed from its cells' states in the snapshot. Only a
            // change adds an event and starts the experiment-level check.
            var newState = CalculateNewState(cellGroup.Cells.Select(i => i.State).ToArray());

            if (newState != cellGroup.State)
            {
                var groupChanged = ToEvent<StateChangedCellGroupExecution>(@object);

                groupChanged.CellGroupId = cellGroup.CellGroupId;
                groupChanged.State = newState;

                AddEvent(groupChanged);

                Logger.LogInformation(" >>> Experiment Execution: Group State Changed: {State}", newState);

                CheckExperimentStateChanged(groupChanged);
            }
        }

        /// <summary>
        /// The rules are tried in order and the first match wins, so the Starting/None check takes
        /// precedence over the Stopped and Stopping rules.
        /// </summary>
        public ExperimentExecutionSimpleState CalculateNewState(ExperimentExecutionSimpleState[] states)
        {
            if (states.Has(i => i == ExperimentExecutionSimpleState.Starting, i => i == ExperimentExecutionSimpleState.None))
            {
                return ExperimentExecutionSimpleState.Starting;
            }

            // An empty array that reaches this point satisfies All and yields Stopped.
            if (states.All(i => i == ExperimentExecutionSimpleState.Stopped))
            {
                return ExperimentExecutionSimpleState.Stopped;
            }

            return states.Has(i => i == ExperimentExecutionSimpleState.Stopping, i => i == ExperimentExecutionSimpleState.Stopped) ?
                    ExperimentExecutionSimpleState.Stopping :
                    ExperimentExecutionSimpleState.Started;
        }

        private void CheckExperimentStateChanged(ICommunicationObject @object)
        {
            // Applies the same rules one level up, to the group states, and compares the result
            // with the experiment state in the snapshot.
            var newState = CalculateNewState(_snapShot.CellGroups.Select(i => i.State).ToArray());

            if (newState != _snapShot.State)
            {
                var state = ToEvent<StateChangedExperimentExecution>(@object);

                state.State = newState;

                AddEvent(state);

                Logger.LogInformation(" >>> Experiment Execution: Experiment State Changed: {State}", newState);
            }
        }
    }
}
