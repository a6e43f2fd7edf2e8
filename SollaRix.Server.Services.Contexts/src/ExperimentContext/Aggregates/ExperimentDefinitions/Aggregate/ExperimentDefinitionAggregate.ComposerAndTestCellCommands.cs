/*
 * Validates commands about a cell group's composition materials, its ordered composers and its
 * test cells, and turns each accepted command into events. Most handlers run AddErrorIf… checks
 * and stop when IsValid is false. They then build events with ToEvent from the command or from
 * _snapShot data and record them with AddEvent. When a command produces several events, each one
 * is built from the object returned by the previous AddEvent, not from the command. Composer order
 * is handled as list positions starting at zero: adds append, moves swap two neighbours and
 * removals shift later composers down. Some handlers end with completeness checks, and no-op cases
 * set ForceSuccessful instead of emitting an event.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate
{
    public partial class ExperimentDefinitionAggregate : AggregateBase
    {
        /// <summary>
        /// The three material handlers only pair each command type with its event type and hand
        /// both to the shared ProcessMaterial routine.
        /// </summary>
        private void Process(ChangeCellsCompositionElectrode2 command)
        {
            ProcessMaterial<ChangeCellsCompositionElectrode2, CellsCompositionElectrode2Changed>(
                command);
        }

        private void Process(ChangeCellsCompositionElectrolyte command)
        {
            ProcessMaterial<ChangeCellsCompositionElectrolyte, CellsCompositionElectrolyteChanged>(
                command);
        }

        private void Process(ChangeCellsCompositionInsualtionSleeve command)
        {
            ProcessMaterial<ChangeCellsCompositionInsualtionSleeve, CellsCompositionInsulationSleeveChanged>(
                command);
        }

        /// <summary>
        /// Copies the group's current composition into a template event, one slot at a time.
        /// </summary>
        private void Process(SetCompositionAsTemplate command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);

            if (IsValid == false)
                return;

            // Single is reached only after the checks above left IsValid true, so the group is
            // expected to be present here.
            var cellGroup = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);

            var cellsCompositionTemplateChangedEvent =
                ToEvent<CellsCompositionTemplateChanged>(command);

            // Only slots whose Set flag is true are copied; an unset slot keeps whatever value
            // ToEvent gave the event. For example, a composition with only Electrode1 and
            // Electrolyte set yields an event carrying just those two items.
            if (cellGroup.Composition.Electrode1Set)
            {
                cellsCompositionTemplateChangedEvent.Electrode1 = new CellsCompositionItem
                {
                    MaterialId = cellGroup.Composition.Electrode1Id,
                    Name = cellGroup.Composition.Electrode1Name,
                };
            }

            if (cellGroup.Composition.Electrode2Set)
            {
                cellsCompositionTemplateChangedEvent.Electrode2 = new CellsCompositionItem
                {
                    MaterialId = cellGroup.Composition.Electrode2Id,
                    Name = cellGroup.Composition.Electrode2Name,
                };
            }

            if (cellGroup.Composition.ElectrolyteSet)
            {
                cellsCompositionTemplateChangedEvent.Electrolyte = new CellsCompositionItem
                {
                    MaterialId = cellGroup.Composition.ElectrolyteId,
                    Name = cellGroup.Composition.ElectrolyteName,
                };
            }

            // The electrolyte volume is a plain value, not a material item, so it is copied
            // directly rather than wrapped in a CellsCompositionItem.
            if (cellGroup.Composition.ElectrolyteVolumeSet)
            {
                cellsCompositionTemplateChangedEvent.ElectrolyteVolume =
                    cellGroup.Composition.ElectrolyteVolume;
            }

            if (cellGroup.Composition.LowerPlungerSet)
            {
                cellsCompositionTemplateChangedEvent.LowerPlunger =
                    new CellsCompositionItem
                    {
                        MaterialId = cellGroup.Composition.LowerPlungerId,
                        Name = cellGroup.Composition.LowerPlungerName,
                    };
            }

            if (cellGroup.Composition.UpperPlungerSet)
            {
                cellsCompositionTemplateChangedEvent.UpperPlunger =
                    new CellsCompositionItem
                    {
                        MaterialId = cellGroup.Composition.UpperPlungerId,
                        Name = cellGroup.Composition.UpperPlungerName,
                    };
            }

            if (cellGroup.Composition.SealingRingSet)
            {
                cellsCompositionTemplateChangedEvent.SealingRing =
                    new CellsCompositionItem
                    {
                        MaterialId = cellGroup.Composition.SealingRingId,
                        Name = cellGroup.Composition.SealingRingName,
                    };
            }

            if (cellGroup.Composition.SeperatorSet)
            {
                cellsCompositionTemplateChangedEvent.Seperator =
                    new CellsCompositionItem
                    {
                        MaterialId = cellGroup.Composition.SeperatorId,
                        Name = cellGroup.Composition.SeperatorName,
                    };
            }


            AddEvent(cellsCompositionTemplateChangedEvent);
        }

        private void Process(ExperimentAddComposer command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);

            // SingleOrDefault is used because the existence check above only records an error, so
            // the group may be missing at this point.
            var cellGroup = _snapShot.CellGroups.SingleOrDefault(item => item.Id == command.CellGroupId);

            // A composer id may appear only once per group; a repeat fails with error code
            // ComposerId-1.
            if (cellGroup is not null && cellGroup.AssignedComposers.Any(item => item.ComposerId == command.ComposerId))
            {
                AddValidationFailure(new(nameof(command.ComposerId),
                    $"ComposerId {command.ComposerId} already Created")
                {
                    ErrorCode = "ComposerId-1",
                });
            }

            if (IsValid == false)
                return;

            var composerAddedEvent = ToEvent<ExperimentComposerAdded>(command);
            composerAddedEvent.ComposerId = command.ComposerId;
            composerAddedEvent.CellGroupId = command.CellGroupId;
            composerAddedEvent.ComposerName = command.ComposerName;
            composerAddedEvent.ComposerDescription = command.ComposerDescription;
            composerAddedEvent.GraphColumnId = command.GraphColumnId;
            // An empty GraphColumnTemplateId from the command falls back to
            // _defaultGraphColumnTemplateId.
            composerAddedEvent.GraphColumnTemplateId = command.GraphColumnTemplateId == Guid.Empty ? _defaultGraphColumnTemplateId : command.GraphColumnTemplateId;
            // The new composer is appended at the end: with composers at positions 0, 1 and 2,
            // Count is 3, so it gets position 3.
            composerAddedEvent.PositionInList = cellGroup.AssignedComposers.Count;
            composerAddedEvent.ScriptId = command.ScriptId;
            composerAddedEvent.IsComposerComplete = command.IsComposerComplete;
            composerAddedEvent.ScriptType = command.ScriptType;
            composerAddedEvent.IsProgressPossible = command.IsProgressPossible;
            AddEvent(composerAddedEvent);

            // Runs after the added event is recorded, so the script completeness check builds on
            // that event.
            CheckScriptComplete(command, composerAddedEvent);
        }

        /// <summary>
        /// Moves a composer one place earlier by swapping it with its predecessor, which takes two
        /// ExecutionOrderChanged events.
        /// </summary>
        private void Process(DecrementExecutionOrder command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfComposerDoesNotExist(command);

            var cellGroup = _snapShot.CellGroups.SingleOrDefault(item => item.Id == command.CellGroupId);

            var currentIndex = 0;
            Guid idToReplace = default;
            if (cellGroup is not null)
            {
                // The index comes from the order of the AssignedComposers list, not from the
                // stored PositionInList values. FindIndex returns -1 when the composer is absent,
                // and then neither branch below runs.
                currentIndex = cellGroup.AssignedComposers.ToList().FindIndex(item => item.ComposerId == command.ComposerId);
                // A composer already first cannot move up and fails with ComposerId-3.
                if (currentIndex == 0)
                {
                    AddValidationFailure(new(nameof(command.ComposerId),
                        $"Minimum Position reached")
                    {
                        ErrorCode = "ComposerId-3",
                    });
                }
                else if (currentIndex > 0)
                {
                    // Example: for composers A, B, C, decrementing C gives currentIndex 2 and
                    // picks B. The events then set C to 1 and B to 2.
                    idToReplace = cellGroup.AssignedComposers[currentIndex - 1].ComposerId;
                }
            }

            if (IsValid == false)
                return;

            //change first
            var executionOrderChangedEvent = ToEvent<ExecutionOrderChanged>(command);
            executionOrderChangedEvent.CellGroupId = command.CellGroupId;
            executionOrderChangedEvent.ComposerId = command.ComposerId;
            executionOrderChangedEvent.PositionInList = currentIndex - 1;
            AddEvent(executionOrderChangedEvent);

            //change other
            var otherExecutionOrderChangedEvent =
                ToEvent<ExecutionOrderChanged>(executionOrderChangedEvent);
            otherExecutionOrderChangedEvent.CellGroupId = command.CellGroupId;
            otherExecutionOrderChangedEvent.ComposerId = idToReplace;
            otherExecutionOrderChangedEvent.PositionInList = currentIndex;
            AddEvent(otherExecutionOrderChangedEvent);
        }


        /// <summary>
        /// Mirror of DecrementExecutionOrder: swaps the composer with the one after it.
        /// </summary>
        private void Process(IncrementExecutionOrder command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfComposerDoesNotExist(command);

            var cellGroup = _snapShot.CellGroups.SingleOrDefault(item => item.Id == command.CellGroupId);

            var currentIndex = 0;
            Guid idToReplace = default;
            if (cellGroup is not null)
            {
                currentIndex = cellGroup.AssignedComposers.ToList().FindIndex(item => item.ComposerId == command.ComposerId);
                var maxIndex = cellGroup.AssignedComposers.Count - 1;
                // The last composer cannot move down and fails with ComposerId-2.
                if (currentIndex == maxIndex)
                {
                    AddValidationFailure(new(nameof(command.ComposerId),
                        $"Maximum Position reached")
                    {
                        ErrorCode = "ComposerId-2",
                    });
                }
                else if (currentIndex >= 0)
                {
                    // Example: for A, B, C, incrementing A gives currentIndex 0 and picks B. The
                    // events then set A to 1 and B to 0.
                    idToReplace = cellGroup.AssignedComposers[currentIndex + 1].ComposerId;
                }
            }

            if (IsValid == false)
                return;

            //change first
            var executionOrderChangedEvent = ToEvent<ExecutionOrderChanged>(command);
            executionOrderChangedEvent.CellGroupId = command.CellGroupId;
            executionOrderChangedEvent.ComposerId = command.ComposerId;
            executionOrderChangedEvent.PositionInList = currentIndex + 1;
            AddEvent(executionOrderChangedEvent);

            //change other
            var otherExecutionOrderChangedEvent =
                ToEvent<ExecutionOrderChanged>(executionOrderChangedEvent);
            otherExecutionOrderChangedEvent.CellGroupId = command.CellGroupId;
            otherExecutionOrderChangedEvent.ComposerId = idToReplace;
            otherExecutionOrderChangedEvent.PositionInList = currentIndex;
            AddEvent(otherExecutionOrderChangedEvent);
        }


        /// <summary>
        /// Unlike most composer commands, this one does not check whether the experiment has
        /// started.
        /// </summary>
        private void Process(ChangeComposerComplete command)
        {
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfComposerDoesNotExist(command);

            if (IsValid == false)
                return;

            var composerCompletedChangedEvent = ToEvent<ComposerCompletedChanged>(command);
            composerCompletedChangedEvent.IsComposerComplete = command.IsComposerComplete;
            composerCompletedChangedEvent.CellGroupId = command.CellGroupId;
            composerCompletedChangedEvent.ComposerId = command.ComposerId;
            AddEvent(composerCompletedChangedEvent);

            // After the completeness flag changes, the script completeness check runs again with
            // the new event as its source.
            CheckScriptComplete(command, composerCompletedChangedEvent);
        }


        private void Process(ChangeProgressPossible command)
        {
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfComposerDoesNotExist(command);

            if (IsValid == false)
                return;

            // Single on both lookups depends on the group and composer checks having passed.
            var isProgressPossible = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId).AssignedComposers
                .Single(item => item.ComposerId == command.ComposerId)
                .IsProgressPossible;

            // When the flag already has the requested value, no event is emitted and
            // ForceSuccessful is set instead.
            if (isProgressPossible == command.IsProgressPossible)
            {
                ForceSuccessful = true;
                return;
            }

            var progressPossibleChangedEvent = ToEvent<ProgressPossibleChanged>(command);
            progressPossibleChangedEvent.IsProgressPossible = command.IsProgressPossible;
            progressPossibleChangedEvent.CellGroupId = command.CellGroupId;
            progressPossibleChangedEvent.ComposerId = command.ComposerId;
            AddEvent(progressPossibleChangedEvent);
        }

        /// <summary>
        /// Removing a composer closes the gap in the order: every composer after it moves down one
        /// position before the removal event.
        /// </summary>
        private void Process(ExperimentRemoveComposer command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfComposerDoesNotExist(command);

            if (IsValid == false)
                return;

            var cellGroup = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);
            var composerToRemove = cellGroup.AssignedComposers.Single(item => item.ComposerId == command.ComposerId);

            // Example: A0, B1, C2, D3 with B removed selects C and D. C becomes 1 and D becomes 2,
            // and then B's removal event follows.
            var affectedItems = cellGroup.AssignedComposers.Where(item => item.PositionInList > composerToRemove.PositionInList).ToList();

            ICommunicationObject combine = command;

            foreach (var affectedItem in affectedItems)
            {
                // Decrements the snapshot entry in place, so the event below carries the new
                // position and the snapshot already reflects it.
                affectedItem.PositionInList--;
                var executionOrderChangedEvent = ToEvent<ExecutionOrderChanged>(combine);
                executionOrderChangedEvent.CellGroupId = command.CellGroupId;
                executionOrderChangedEvent.ComposerId = affectedItem.ComposerId;
                executionOrderChangedEvent.PositionInList = affectedItem.PositionInList;
                // The value returned by AddEvent becomes the source for the next event, so the
                // shift events and the final removal form one chain.
                combine = AddEvent(executionOrderChangedEvent);
            }

            var composerRemovedEvent = ToEvent<ExperimentComposerRemoved>(combine);
            composerRemovedEvent.CellGroupId = command.CellGroupId;
            composerRemovedEvent.ComposerId = command.ComposerId;
            AddEvent(composerRemovedEvent);

            // Runs after removal because dropping a composer can change whether the script counts
            // as complete.
            CheckScriptComplete(command, composerRemovedEvent);
        }

        /// <summary>
        /// Renaming checks only the started state and that the composer exists; the cell group is
        /// not checked separately.
        /// </summary>
        private void Process(ExperimentRenameComposer command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfComposerDoesNotExist(command);

            if (IsValid == false)
                return;

            var composerAddedEvent = ToEvent<ExperimentComposerRenamed>(command);
            composerAddedEvent.CellGroupId = command.CellGroupId;
            composerAddedEvent.ComposerId = command.ComposerId;
            composerAddedEvent.ComposerName = command.Name;
            AddEvent(composerAddedEvent);
        }

        private void Process(ChangeElectrodeWeight command)
        {
            AddErrorIfExperimentIsStarted();
            AddErrorIfCellGroupDoesNotExist(command);
            AddErrorIfCellDoesNotExist(command);
            AddErrorIfTestCellIsReusable(command);

            // The transition check runs before the IsValid test, so a disallowed state change for
            // the test cell blocks the event like any other error.
            CheckTransition(command.TestCellId, AcceptableTestCellTransitionsEnum.ChangeElectrodeWeight);

            if (IsValid == false)
                return;

            var cellElectrodeWeightChangedEvent = ToEvent<CellElectrodeWeightChanged>(command);
            cellElectrodeWeightChangedEvent.ExperimentCellId = command.ExperimentCellId;
            cellElectrodeWeightChangedEvent.TestCellId = command.TestCellId;
            cellElectrodeWeightChangedEvent.Electrode = command.Electrode;
            cellElectrodeWeightChangedEvent.CellGroupId = command.CellGroupId;
            cellElectrodeWeightChangedEvent.Weight = command.Weight;
            AddEvent(cellElectrodeWeightChangedEvent);

            // The new weight may complete the cell's assembly, so the assembly check follows the
            // weight event.
            CheckAssemblyComplete(command, cellElectrodeWeightChangedEvent);
        }


        /// <summary>
        /// Takes the cell group from the snapshot entry rather than the command.
        /// </summary>
        private void Process(ExperimentChangeTestCellState command)
        {
            var item = _snapShot.TestCells.SingleOrDefault(item => item.TestCellId == command.TestCellId);

            // An unknown test cell is not an error here: no event is produced and ForceSuccessful
            // is set.
            if (item is null)
            {
                ForceSuccessful = true;
                return;
            }

            var cellAssignmentChangedEvent = ToEvent<ExperimentTestCellStateChanged>(command);
            cellAssignmentChangedEvent.TestCellId = command.TestCellId;
            cellAssignmentChangedEvent.CellGroupId = item.CellGroupId;
            cellAssignmentChangedEvent.AcceptableTestCellTransitionsEnum = command.AcceptableTestCellTransitionsEnum;
            cellAssignmentChangedEvent.TestCellStateEnum = command.TestCellStateEnum;
            AddEvent(cellAssignmentChangedEvent);
        }


        /// <summary>
        /// No validation is done; the tag event is emitted for any TestCellId.
        /// </summary>
        private void Process(ExperimentChangeTestCellTag command)
        {
            var cellAssignmentChangedEvent = ToEvent<ExperimentTestCellTagChanged>(command);
            cellAssignmentChangedEvent.CellTag = command.CellTag;
            cellAssignmentChangedEvent.TestCellId = command.TestCellId;
            AddEvent(cellAssignmentChangedEvent);
        }

        /// <summary>
        /// Single throws if the test cell is not in the snapshot.
        /// </summary>
        private void Process(ExperimentDeleteTestCell command)
        {
            ICommunicationObject combined = command;
            var testCell = _snapShot.TestCells.Single(item => item.TestCellId == command.TestCellId);

            // The assignment, group membership and assembly item are removed only while execution
            // has not started; afterwards only the deletion event is recorded. Each removal step
            // receives the previous result and returns the next source object.
            if (_snapShot.IsExperimentExecutionStarted == false)
            {
                combined = RemoveCellAssignment(combined, testCell, true, false);

                combined = RemoveTestCellFromCellGroup(combined, testCell, true, false);

                combined = RemoveAssemblyItem(combined, testCell);
            }

            var testCellDeleted = ToEvent<ExperimentTestCellDeleted>(combined);
            testCellDeleted.TestCellId = command.TestCellId;
            combined = AddEvent(testCellDeleted);

            // The description, assignment and assembly checks run in this order, each chained from
            // the previous result.
            combined = CheckDescriptionComplete(command, combined);
            combined = CheckAssignmentComplete(command, combined);
            CheckAssemblyComplete(command, combined);
        }

        /// <summary>
        /// Unlike deletion, disassembly always removes the assignment, group membership and
        /// assembly item, whether or not execution has started.
        /// </summary>
        private void Process(ExperimentDisassembleTestCell command)
        {
            var testCell = _snapShot.TestCells.Single(item => item.TestCellId == command.TestCellId);

            ICommunicationObject combined = command;

            combined = RemoveCellAssignment(combined, testCell, false, true);

            combined = RemoveTestCellFromCellGroup(combined, testCell, false, true);

            combined = RemoveAssemblyItem(combined, testCell);

            var testCellDisassembled = ToEvent<ExperimentTestCellDisassembled>(combined);
            testCellDisassembled.TestCellId = command.TestCellId;
            // The group id comes from the command here, not from the snapshot's test cell.
            testCellDisassembled.CellGroupId = command.CellGroupId;
            combined = AddEvent(testCellDisassembled);

            // Only the description and assembly checks follow; the assignment check is not run for
            // disassembly.
            combined = CheckDescriptionComplete(command, combined);

            CheckAssemblyComplete(command, combined);
        }

        private void Process(ExperimentRemoveAvailableTestCell command)
        {
            // Single throws if the cell is not among the available cells; removal itself is
            // delegated with the flag set to true.
            var item = _snapShot.AvailableCells.Single(item => item.TestCellId == command.TestCellId);

            RemoveAvailableTestCell(command, item, true);
        }

        /// <summary>
        /// No checks are made; the device and channel data from the command are copied into the
        /// started event as given.
        /// </summary>
        private void Process(ExperimentStartTestCell command)
        {
            var cellAssignmentChangedEvent = ToEvent<ExperimentTestCellStarted>(command);
            cellAssignmentChangedEvent.TestCellId = command.TestCellId;
            cellAssignmentChangedEvent.DeviceId = command.DeviceId;
            cellAssignmentChangedEvent.DeviceName = command.DeviceName;
            cellAssignmentChangedEvent.ChannelId = command.ChannelId;
            cellAssignmentChangedEvent.ChannelName = command.ChannelName;
            AddEvent(cellAssignmentChangedEvent);
        }

        /// <summary>
        /// Emits the rename with no validation of the test cell.
        /// </summary>
        private void Process(ExperimentRenameTestCellChannel command)
        {
            var cellChannelRenamedEvent = ToEvent<ExperimentTestCellChannelRenamed>(command);
            cellChannelRenamedEvent.TestCellId = command.TestCellId;
            cellChannelRenamedEvent.ChannelName = command.ChannelName;
            AddEvent(cellChannelRenamedEvent);
        }

        /// <summary>
        /// Records the removal together with the InsertedStateEnum given by the command, without
        /// validation.
        /// </summary>
        private void Process(ExperimentRemoveTestCell command)
        {
            var cellRemovedEvent = ToEvent<ExperimentTestCellRemoved>(command);
            cellRemovedEvent.TestCellId = command.TestCellId;
            cellRemovedEvent.InsertedStateEnum = command.InsertedStateEnum;
            AddEvent(cellRemovedEvent);
        }
    }
}
