/*
 * Rebuilds the experiment definition's in-memory snapshot from events and checks commands against
 * that snapshot. Each private Hydrate overload handles one event type and mutates _snapShot: the
 * cell groups with their assigned composers and assembled cells, the test cell list, the available
 * cell list and the started flag. The AddErrorIf helpers read the same snapshot and record a
 * ValidationFailure through AddValidationFailure instead of throwing, so several failures can
 * gather before IsValid is read. ProcessMaterial runs such checks and then emits a composition
 * event, while ChangeElectrodeWeights emits a pair of weight events without checking. Most Hydrate
 * overloads look entities up with Single, so an event whose id matches nothing, or matches more
 * than once, throws during replay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using FluentValidation.Results;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using CommandCellsComposition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition.ICellsComposition;
using EventCellsComposition = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition.ICellsComposition;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
    public partial class ExperimentDefinitionAggregate : AggregateBase
    {
        /// <summary>
        /// Finds the composer by ComposerId inside the cell group named by the event and copies the
        /// completion flag; both lookups use Single, so a missing or duplicated group or composer
        /// throws.
        /// </summary>
        private void Hydrate(ComposerCompletedChanged @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).AssignedComposers
                .Single(item => item.ComposerId == @event.ComposerId).IsComplete = 
                @event.IsComposerComplete;
        }

        /// <summary>
        /// Same two-level lookup as the completion handler, group by Id and then composer by
        /// ComposerId, but it sets IsProgressPossible.
        /// </summary>
        private void Hydrate(ProgressPossibleChanged @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).AssignedComposers
                .Single(item => item.ComposerId == @event.ComposerId).IsProgressPossible = 
                @event.IsProgressPossible ;
        }

        /// <summary>
        /// Renames only the composer entry inside the given cell group; the same ComposerId under
        /// other groups keeps its old name.
        /// </summary>
        private void Hydrate(ExperimentComposerRenamed @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).AssignedComposers
                .Single(item => item.ComposerId == @event.ComposerId).ComposerName =
                @event.ComposerName;
        }
        /// <summary>
        /// A test cell with HasPatButton ignores this event and keeps its device and channel
        /// values. Any other test cell has its device and channel ids and names overwritten from
        /// the event.
        /// </summary>
        private void Hydrate(ExperimentTestCellStarted @event)
        {
            var testCellEntity = _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId);
            if (testCellEntity.HasPatButton)
            {
                return;
            }
            testCellEntity.DeviceId = @event.DeviceId;
            testCellEntity.ChannelId = @event.ChannelId;
            testCellEntity.ChannelName = @event.ChannelName;
            testCellEntity.DeviceName = @event.DeviceName;
        }
        private void Hydrate(ExperimentTestCellChannelRenamed @event)
        {
            _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId).ChannelName = @event.ChannelName;
        }

        /// <summary>
        /// Clears the channel id, device id and channel name, but leaves DeviceName as it was. The
        /// inserted state comes from the event rather than a fixed value.
        /// </summary>
        private void Hydrate(ExperimentTestCellRemoved @event)
        {
            var testCell = _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId);
            testCell.ChannelId = Guid.Empty;
            testCell.DeviceId = Guid.Empty;
            testCell.ChannelName = string.Empty;

            testCell.InsertedStateEnum = @event.InsertedStateEnum;
        }
        /// <summary>
        /// Sets the channel name, channel id and device id together with the inserted state;
        /// DeviceName is not changed here.
        /// </summary>
        private void Hydrate(ExperimentTestCellInserted @event)
        {
            var testCell = _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId);
            testCell.ChannelName = @event.ChannelName;
            testCell.ChannelId = @event.ChannelId;
            testCell.DeviceId = @event.DeviceId;
            testCell.InsertedStateEnum = @event.InsertedStateEnum;
        }
        /// <summary>
        /// Only Electrode1 is tested, so any other Electrode value updates the electrode 2 fields.
        /// The early return keeps an Electrode1 event from touching electrode 2, and either branch
        /// also marks that weight as recorded.
        /// </summary>
        private void Hydrate(CellElectrodeWeightChanged @event)
        {
            var cell = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId)
                .AssembledCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
            if(@event.Electrode == ElectrodeTypeEnum.Electrode1)
            {
                cell.Electrode1WeightRecorded = true;
                cell.Electrode1Weight = @event.Weight;
                return;
            }
            cell.Electrode2WeightRecorded = true;
            cell.Electrode2Weight = @event.Weight;
        }

        /// <summary>
        /// Appends a new entry without looking for an existing one; the removal handler finds
        /// entries by TestCellId with Single, so exactly one entry per test cell is expected there.
        /// </summary>
        private void Hydrate(ExperimentAvailableTestCellAdded @event)
        {
            _snapShot.AvailableCells.Add(new AvailableTestCellEntity()
            {
                CellGroupId = @event.CellGroupId,
                TestCellId = @event.TestCellId,
                IsReusable = @event.IsReusable,
                Hash = @event.Hash
            });
        }

        /// <summary>
        /// Removes the single available entry with this TestCellId; entries for other test cells
        /// are untouched.
        /// </summary>
        private void Hydrate(ExperimentAvailableTestCellRemoved @event)
        {
            var principal = _snapShot.AvailableCells.Single(item => item.TestCellId == @event.TestCellId);
            _snapShot.AvailableCells.Remove(principal);
        }

        /// <summary>
        /// Does two things: it copies the event's tag onto the assembled cell in the group, and it
        /// appends a TestCellEntity that links TestCellId to ExperimentCellId and CellGroupId. The
        /// removal handler below undoes both parts.
        /// </summary>
        private void Hydrate(ExperimentTestCellToCellGroupAdded @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).AssembledCells
                .Single(item => item.ExperimentCellId == @event.ExperimentCellId).Tag = @event.CellTag;

            _snapShot.TestCells.Add(
                new TestCellEntity
                {
                    TestCellId = @event.TestCellId,
                    ExperimentCellId = @event.ExperimentCellId,
                    CellGroupId = @event.CellGroupId,
                    CellTag = @event.CellTag,
                    AcceptableTestCellTransitions = @event.AcceptableTestCellTransitions,
                    TestCellStateEnum = @event.TestCellStateEnum,
                    HasPatButton = @event.HasPatButton
                });
        }
        /// <summary>
        /// Resets the assembled cell's tag to empty but keeps the cell in its group; only the
        /// matching TestCells entry is removed.
        /// </summary>
        private void Hydrate(ExperimentTestCellFromCellGroupRemoved @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId)
                .AssembledCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId)
                .Tag = string.Empty;

            var principal = _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId);
            _snapShot.TestCells.Remove(principal);
        }

        /// <summary>
        /// Replaces the allowed transitions and the current state together, so the stored
        /// transitions always belong to the stored state.
        /// </summary>
        private void Hydrate(ExperimentTestCellStateChanged @event)
        {
            var testCellEntity = _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId);
            testCellEntity.AcceptableTestCellTransitions = @event.AcceptableTestCellTransitionsEnum;
            testCellEntity.TestCellStateEnum = @event.TestCellStateEnum;
        }
        private void Hydrate(ExperimentTestCellTagChanged @event)
        {
            _snapShot.TestCells.Single(item => item.TestCellId == @event.TestCellId).CellTag = @event.CellTag;
        }
        /// <summary>
        /// Removes the assembled cell from its group only; any TestCells entry pointing at the same
        /// ExperimentCellId is left in place.
        /// </summary>
        private void Hydrate(CellDeleted @event)
        {
            var cellGroupEntity = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
            var cellEntity = cellGroupEntity.AssembledCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
            cellGroupEntity.AssembledCells.Remove(cellEntity);
        }
        /// <summary>
        /// A new cell takes both weights from the event and starts with both marked as recorded.
        /// </summary>
        private void Hydrate(CellAdded @event)
        {
            _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).AssembledCells.Add(
                new CellEntity
                {
                    ExperimentCellId = @event.ExperimentCellId,
                    Tag = @event.CellTag, 
                    Electrode1Weight = @event.Electrode1Weight,
                    Electrode2Weight = @event.Electrode2Weight,
                    Electrode1WeightRecorded = true,
                    Electrode2WeightRecorded =  true
                });
        }

        /// <summary>
        /// The test cell is found by ExperimentCellId rather than TestCellId, so exactly one test
        /// cell must point at this experiment cell. Device and channel ids are cleared on both
        /// entities, while the names are kept.
        /// </summary>
        private void Hydrate(CellAssignmentRemoved @event)
        {
            var testCellEntity = _snapShot.TestCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
            var cellEntity = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId)
                .AssembledCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);

            cellEntity.IsAssigned = false;
            cellEntity.DeviceId = Guid.Empty;
            cellEntity.ChannelId = Guid.Empty;
            testCellEntity.DeviceId = Guid.Empty;
            testCellEntity.ChannelId = Guid.Empty;
        }

        /// <summary>
        /// Copies the device and channel ids and names onto both the assembled cell and the
        /// matching test cell; AutoAssigned is stored only on the test cell, and IsAssigned only on
        /// the cell.
        /// </summary>
        private void Hydrate(CellAssigned @event)
        {
            var cellGroupEntity = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
            var testCellEntity = _snapShot.TestCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
            var cellEntity = cellGroupEntity.AssembledCells.Single(item => item.ExperimentCellId == @event.ExperimentCellId);
            cellEntity.IsAssigned = true;
            cellEntity.DeviceId = @event.DeviceId;
            cellEntity.ChannelId = @event.ChannelId;
            cellEntity.DeviceName = @event.DeviceName;
            cellEntity.ChannelName = @event.ChannelName;

            testCellEntity.AutoAssigned = @event.AutoAssigned;
            testCellEntity.DeviceId = @event.DeviceId;
            testCellEntity.ChannelId = @event.ChannelId;
            testCellEntity.ChannelName = @event.ChannelName;
            testCellEntity.DeviceName = @event.DeviceName;
        }
        /// <summary>
        /// All five completion flags are overwritten at once, so the event has to carry the current
        /// value of every flag, not only the one that changed.
        /// </summary>
        private void Hydrate(CellGroupStateChanged @event)
        {
            var cellGroupEntity = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
            cellGroupEntity.IsComplete.Assignment = @event.IsAssignmentComplete;
            cellGroupEntity.IsComplete.Assembly = @event.IsAssemblyComplete;
            cellGroupEntity.IsComplete.Composition = @event.IsCompositionComplete;
            cellGroupEntity.IsComplete.Description = @event.IsDescriptionComplete;
            cellGroupEntity.IsComplete.Script = @event.IsScriptComplete;
        }
        /// <summary>
        /// Sets the flag one way only; no handler here clears it, and AddErrorIfExperimentIsStarted
        /// reads it to refuse later composition changes.
        /// </summary>
        private void Hydrate(ExperimentStarted @event)
        {
            _snapShot.IsExperimentExecutionStarted = true;
        }
        /// <summary>
        /// Shared path for cells composition commands. The three checks all run before IsValid is
        /// read, so each one can record its own failure. When the checks fail, the command itself
        /// is returned and no event is added. Otherwise a TEvent is built with ToEvent, given the
        /// group, material id and name, added, and passed to CheckCompositionIsComplete, whose
        /// result is returned.
        /// </summary>
        private ICommunicationObject ProcessMaterial<TCommand, TEvent> (TCommand command) 
            where TCommand : CommandBase, ICellGroupId, CommandCellsComposition
            where TEvent : EventBase, EventCellsComposition, new()
        {
            AddErrorIfReusableCellsAreInCellGroup(command);
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);

            if (!IsValid)
            {
                return command;
            }

            // ToEvent creates the event from the command; the three assignments below set the
            // composition fields explicitly on it.
            var compositionChanged = ToEvent<TEvent>(command);
            compositionChanged.CellGroupId = command.CellGroupId;
            compositionChanged.MaterialId = command.MaterialId;
            compositionChanged.Name = command.Name;

            AddEvent(compositionChanged);

            return CheckCompositionIsComplete(command, compositionChanged);
        }
        
        /// <summary>
        /// Adds two CellElectrodeWeightChanged events for one test cell, Electrode1 first and then
        /// Electrode2, both with IgnoreConcurrency set. Weights come from the
        /// TestCellsPropertiesList entry with matching TestCellId, and Single throws if that id is
        /// absent or repeated. The returned value is what the second AddEvent returns, so the
        /// caller can chain further events from it. Nothing is validated here.
        /// </summary>
        private ICommunicationObject ChangeElectrodeWeights<T>(T command, Guid testCellId, Guid experimentCellId, 
            bool isReusableCell, ICommunicationObject lastEvent)
            where T : ICommand, ITestCellsPropertiesList, ICellGroupId
        {
            var electrodeWeightChanged = ToEvent<CellElectrodeWeightChanged>(lastEvent);
            electrodeWeightChanged.IsReusableCell = isReusableCell;
            electrodeWeightChanged.IgnoreConcurrency = true;
            electrodeWeightChanged.ExperimentCellId = experimentCellId;
            electrodeWeightChanged.TestCellId = testCellId;
            electrodeWeightChanged.CellGroupId = command.CellGroupId;
            electrodeWeightChanged.Electrode = ElectrodeTypeEnum.Electrode1;
            electrodeWeightChanged.Weight = command.TestCellsPropertiesList
                .Single(item => item.TestCellId == testCellId).Electrode1Weight;
            // Reassigning lastEvent means the second event is built by ToEvent from the first
            // added event, not from the caller's original one.
            lastEvent = AddEvent(electrodeWeightChanged);

            var electrodeEventChanged = ToEvent<CellElectrodeWeightChanged>(lastEvent);
            electrodeEventChanged.IgnoreConcurrency = true; ;
            electrodeEventChanged.IsReusableCell = isReusableCell;
            electrodeEventChanged.ExperimentCellId = experimentCellId;
            electrodeEventChanged.TestCellId = testCellId;
            electrodeEventChanged.CellGroupId = command.CellGroupId;
            electrodeEventChanged.Electrode = ElectrodeTypeEnum.Electrode2;
            electrodeEventChanged.Weight = command.TestCellsPropertiesList
                .Single(item => item.TestCellId == testCellId).Electrode2Weight;
            return AddEvent(electrodeEventChanged);
        }

        /// <summary>
        /// The failure is reported under the CellGroupId property with code ExperimentId-1 and
        /// names the experiment taken from the snapshot.
        /// </summary>
        private void AddErrorIfExperimentIsStarted()
        {
            if (_snapShot.IsExperimentExecutionStarted)
            {
                AddValidationFailure(new ValidationFailure("CellGroupId", $"Experiment {_snapShot.ExperimentName} already started")
                {
                    ErrorCode = "ExperimentId-1",
                    Severity = FluentValidation.Severity.Error
                });
            }
        }

        /// <summary>
        /// Uses Any, so it never throws; duplicate group ids still pass this check.
        /// </summary>
        private void AddErrorIfCellGroupDoesNotExist(ICellGroupId command)
        {

            if (_snapShot.CellGroups.Any(item => item.Id == command.CellGroupId))
            {
                return;
            }
            AddValidationFailure(new ValidationFailure("CellGroupId", $"CellGroupId {command.CellGroupId} does not exist")
            {
                ErrorCode = "CellGroupId-16",
                Severity = FluentValidation.Severity.Error
            });
        }
        /// <summary>
        /// Checks in two stages. A missing group reports CellGroupId-17 and returns early, so the
        /// Single below runs only when the group exists; a missing composer in an existing group
        /// then reports ComposerId-17.
        /// </summary>
        private void AddErrorIfComposerDoesNotExist<T>(T command) where T:IComposerId, ICellGroupId
        {
            if(!_snapShot.CellGroups.Any()
               || _snapShot.CellGroups.All(item => item.Id != command.CellGroupId))
            {
                AddValidationFailure(new ValidationFailure("CellGroupId", $"CellGroupId {command.CellGroupId} does not exist")
                {
                    ErrorCode = "CellGroupId-17",
                    Severity = FluentValidation.Severity.Error
                });
                return;
            }
            if (_snapShot.CellGroups.Single(item => item.Id == command.CellGroupId).AssignedComposers
                .Any(item => item.ComposerId == command.ComposerId))
            {
                return;
            }
            AddValidationFailure(new ValidationFailure("ComposerId", $"ComposerId {command.ComposerId} does not exist")
            {
                ErrorCode = "ComposerId-17",
                Severity = FluentValidation.Severity.Error
            });
        }
        /// <summary>
        /// Same two-stage shape as the composer check. Both failures use code CellId-18 and differ
        /// only in their message, which names the group when the group itself is absent.
        /// </summary>
        private void AddErrorIfCellDoesNotExist<T>(T command) where T : IExperimentCellId, ICellGroupId
        {
            if (_snapShot.CellGroups.All(item => item.Id != command.CellGroupId))
            {
                AddValidationFailure(new ValidationFailure("CellId", $"CellId {command.ExperimentCellId} does not exist (CellGroupId {command.CellGroupId} does not exist)")
                {
                    ErrorCode = "CellId-18",
                    Severity = FluentValidation.Severity.Error
                });
                return;
            }
            if (_snapShot.CellGroups.Single(item => item.Id == command.CellGroupId).AssembledCells
                .Any(item => item.ExperimentCellId == command.ExperimentCellId))
            {
                return;
            }
            AddValidationFailure(new ValidationFailure("CellId", $"CellId {command.ExperimentCellId} does not exist")
            {
                ErrorCode = "CellId-18",
                Severity = FluentValidation.Severity.Error
            });
        }
        
        /// <summary>
        /// Returns true when it has just added a failure, so a caller can stop handling that test
        /// cell. SingleOrDefault throws if two test cells share the id, rather than reporting a
        /// failure.
        /// </summary>
        private bool AddErrorIfTestCellDoesNotExist(Guid testCellId)
        {
            if (_snapShot.TestCells.SingleOrDefault(item => item.TestCellId == testCellId) != null)
            {
                return false;
            }
            AddValidationFailure(new ValidationFailure("TestCellId", $"TestCellId {testCellId} does not exist in experiment {_snapShot.ExperimentName}")
            {
                ErrorCode = "TestCellId-17",
                Severity = FluentValidation.Severity.Error
            });
            return true;

        }
        /// <summary>
        /// Overload that looks the test cell up by ExperimentCellId and returns nothing; it reuses
        /// code TestCellId-17 with a different message.
        /// </summary>
        private void AddErrorIfTestCellDoesNotExist(IExperimentCellId command)
        {
            if (_snapShot.TestCells.SingleOrDefault(item => item.ExperimentCellId == command.ExperimentCellId) != null)
            {
                return;
            }
            AddValidationFailure(new ValidationFailure("TestCellId", $"TestCell with ExperimentCellId {command.ExperimentCellId} does not exist in experiment {_snapShot.ExperimentName}")
            {
                ErrorCode = "TestCellId-17",
                Severity = FluentValidation.Severity.Error
            });

        }

        /// <summary>
        /// Counts the available cells of this group whose Hash is not empty, ignoring other groups.
        /// Any match adds one failure carrying the count, for example two such cells give the
        /// message ending "because 2 reusable cells are used."
        /// </summary>
        private void AddErrorIfReusableCellsAreInCellGroup(ICellGroupId command)
        {
            var listOfUsedCells = _snapShot.AvailableCells.Where(item => item.CellGroupId == command.CellGroupId
                && item.Hash != string.Empty).ToList();
            if (!listOfUsedCells.Any())
            {
                return;
            }
            AddValidationFailure(new ValidationFailure("CellsComposition", $"You cannot change the CellsComposition because {listOfUsedCells.Count} reusable cells are used.")
            {
                ErrorCode = "CellsComposition-19",
                Severity = FluentValidation.Severity.Error
            });
        }
    }
}
