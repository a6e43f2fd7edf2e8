/*
 * Handles experiment-definition commands and rebuilds the aggregate's state from its events, with
 * all of it going through the shared _snapShot. Each Process method runs its validation checks
 * against _snapShot, stops when IsValid is false, and otherwise builds an event with ToEvent,
 * copies the command and snapshot fields into it, and queues it with AddEvent. Each Hydrate method
 * applies one event type to _snapShot, so replaying events in order restores the state that later
 * commands validate against. Most group-scoped hydrators look the group up with Single, so a
 * CellGroupCreated event must have been applied before any other event for that group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SollaRix.Server.Contract;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public partial class ExperimentDefinitionAggregate : AggregateBase
{
    
    /// <summary>
    /// Copies the channel, device, test cell and inserted-state fields from the command onto the
    /// event with no validation, so the event is always queued.
    /// </summary>
    private void Process(ExperimentInsertTestCell command)
    {
        var @event = ToEvent<ExperimentTestCellInserted>(command);
        @event.ChannelId = command.ChannelId;
        @event.DeviceId = command.DeviceId;
        @event.ChannelName = command.ChannelName;
        @event.TestCellId = command.TestCellId;
        @event.InsertedStateEnum = command.InsertedStateEnum;
        AddEvent(@event);
    }
    
    /// <summary>
    /// Emits the same CellGroupCellProcessingFinished event type as the
    /// ExperimentFinishChangeNumberOfCells handler below, carrying only the group id.
    /// </summary>
    private void Process(ExperimentFinishCreateCellGroup command)
    {
        var @event = ToEvent<CellGroupCellProcessingFinished>(command);
        @event.CellGroupId = command.CellGroupId;
        AddEvent(@event);
    }
    
    private void Process(ExperimentFinishChangeNumberOfCells command)
    {
        var @event = ToEvent<CellGroupCellProcessingFinished>(command);
        @event.CellGroupId = command.CellGroupId;
        AddEvent(@event);
    }
    
    /// <summary>
    /// Runs every check before testing IsValid, so all failures are collected together rather than
    /// stopping at the first one; an event is queued only when none was recorded.
    /// </summary>
    private void Process(AssignCell command)
    {
        AddErrorIfExperimentIsStarted();
        AddErrorIfCellGroupDoesNotExist(command);
        AddErrorIfCellDoesNotExist(command);
        AddErrorIfTestCellDoesNotExist(command);
        // Starts as the command and is later replaced by AddEvent's return value, which
        // CheckAssignmentComplete receives as the source message.
        var messageCommand = (ICommunicationObject)command;
        
        // Manual assignments (AutoAssigned false) carry two extra rules: a test cell with a PAT
        // button must be inserted physically, and a cell already bound to a channel cannot be
        // reassigned.
        if (!command.AutoAssigned)
        {
            AddErrorIfTestCellHasPatButton(command, "You cannot assign it manually. You need to insert the cell into the tester.");
            AddErrorIfTestCellsChannelIdIsSet(command, "You cannot assign it again.");
        }

        // SingleOrDefault with the null-conditional means a missing group or cell yields null here
        // instead of throwing; the earlier existence checks report that case.
        var cellGroup = _snapShot.CellGroups.SingleOrDefault(item => item.Id == command.CellGroupId);
        var cell = cellGroup?.AssembledCells.SingleOrDefault(item => item.ExperimentCellId == command.ExperimentCellId);
        if (cell != null && cell.IsAssigned)
        {
            AddValidationFailure(new ValidationFailure("ExperimentCellId", $"Cell Already Assigned")
            {
                ErrorCode = "CellAssignment-1",
                Severity = Severity.Error
            });
        }

        // This checks cells in every group, so one device/channel pair cannot be held
        // by cells in two different groups.
        if (_snapShot.CellGroups.SelectMany(group => group.AssembledCells).Any(item => item.DeviceId == command.DeviceId && item.ChannelId == command.ChannelId))
        {
            AddValidationFailure(new ValidationFailure("ExperimentCellId", $"Other Cell with Device/Channel Combination already assigned")
            {
                ErrorCode = "CellAssignment-2",
                Severity = Severity.Error
            });
        }

        // This lookup runs before the IsValid check and uses Single, so it expects exactly one
        // test cell for the ExperimentCellId; none or several would throw rather than add a
        // validation failure.
        var testCell = _snapShot.TestCells.Single(item => item.ExperimentCellId == command.ExperimentCellId);
        CheckTransition(testCell.TestCellId, AcceptableTestCellTransitionsEnum.Assign);
        
        // Returns without an event when any check above recorded a failure, including a refused
        // Assign transition.
        if (!IsValid)
        {
            return;
        }

        // Looked up again with Single to read the group name for the event; the earlier lookup may
        // be null.
        var cellGroupEntity = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);    
        var @event = ToEvent<CellAssigned>(messageCommand);
        @event.ExperimentName = _snapShot.ExperimentName;
        @event.ExperimentCellId = command.ExperimentCellId;
        @event.CellGroupId = command.CellGroupId;
        @event.CellGroupName = cellGroupEntity.CellGroupName;
        @event.ChannelId = command.ChannelId;
        @event.DeviceId = command.DeviceId;
        @event.ChannelName = command.ChannelName;
        @event.DeviceName = command.DeviceName;
        // Null when the assembled cell was not found in the group, since cell came from
        // SingleOrDefault.
        @event.CellTag = cell?.Tag;
        @event.AutoAssigned = command.AutoAssigned;
        // Taken from the test cell snapshot, not from the command.
        @event.HasPatButton = testCell.HasPatButton;

        // AddEvent's return value replaces the command so the completion check works from the
        // queued event's message.
        messageCommand = AddEvent(@event);
        CheckAssignmentComplete(command, messageCommand);
    }
    
    /// <summary>
    /// Mirrors AssignCell: existence checks first, then extra rules that apply only to manual
    /// removal, then the RemoveAssignment transition check.
    /// </summary>
    private void Process(RemoveCellAssignment command)
    {
        AddErrorIfExperimentIsStarted();
        AddErrorIfCellGroupDoesNotExist(command);
        AddErrorIfCellDoesNotExist(command);
        AddErrorIfTestCellDoesNotExist(command);

        // A manual removal is refused for a cell that was auto-assigned or has a PAT button; those
        // must leave through physical removal or group removal.
        if (!command.AutoRemoved)
        {
            AddErrorIfTestCellWasAutoAssigned(command, "You must remove the cell physically or remove it from the cell group.");
            AddErrorIfTestCellHasPatButton(command, "You cannot unassign it manually. You need to remove the cell from the tester.");
        }
        
        // As in AssignCell, Single runs before IsValid and expects exactly one test cell for the
        // id.
        var testCell = _snapShot.TestCells.Single(item => item.ExperimentCellId == command.ExperimentCellId);
        CheckTransition(testCell.TestCellId, AcceptableTestCellTransitionsEnum.RemoveAssignment);
        
        if (!IsValid)
        {
            return;
        }

        // The shared helper queues the removal; its result goes to CheckAssignmentComplete, as
        // AddEvent's result does in AssignCell.
        var commandboject = RemoveCellAssignment(command, testCell, false, false);
        CheckAssignmentComplete(command, commandboject);
    }
    
    /// <summary>
    /// Emits the finish event with no fields beyond what ToEvent copies from the command.
    /// </summary>
    private void Process(DuplicateExperimentFinish command)
    {
        var @event = ToEvent<DuplicateExperimentFinished>(command);
        AddEvent(@event);
    }

    private void Process(UpdateCustomScriptInternal command)
    {
        // When execution has not started, the command produces no event but ForceSuccessful is
        // set, so it is not treated as failed; the debug log records the skip.
        if (!_snapShot.IsExperimentExecutionStarted)
        {
            _logger.LogDebug("Command: {CommandName}, AggregateId: {AggregateId}, Experiment {Name} is not running", command.GetType().GetFriendlyName(), command.AggregateId, _snapShot.ExperimentName);
            ForceSuccessful = true;
            return;
        }

        // Only reached for a running experiment, so script updates are recorded just during
        // execution.
        var @event = ToEvent<CustomScriptUpdated>(command);
        @event.CellGroupId = command.CellGroupId;
        @event.ComposerId = command.ComposerId;
        @event.CustomScriptHash = command.CustomScriptHash;
        @event.CustomScriptBody = command.CustomScriptBody;
        AddEvent(@event);
    }
    
    /// <summary>
    /// Start is refused if the experiment is already started, if any test cell refuses the Run
    /// transition, or if the definition is not marked complete.
    /// </summary>
    private void Process(StartExperiment command)
    {
        AddErrorIfExperimentIsStarted();
        // Every test cell must accept the Run transition; one refused cell blocks the
        // start.
        foreach (var testCell in _snapShot.TestCells)
        {
            CheckTransition(testCell.TestCellId, AcceptableTestCellTransitionsEnum.Run);
        }

        // IsExperimentDefinitionComplete is set only by the ExperimentStateChanged hydrator below.
        if (!_snapShot.IsExperimentDefinitionComplete)
        {
            AddValidationFailure(new ValidationFailure("IsExperimentComplete", "Experiment is not complete")
            {
                ErrorCode = "Experiment-17",
                Severity = Severity.Error
            });
        }

        if (!IsValid)
        {
            return;
        }

        // The event carries a full copy of the snapshot's groups, cells and scripts so consumers
        // need no further state. Each cell gets its own Script list built from its group's
        // AssignedComposers, so every cell in a group has the same scripts in the same order; a
        // group with 3 cells and 2 composers produces 6 Script entries.
        var @event = ToEvent<ExperimentStarted>(command);
        @event.ExperimentName = _snapShot.ExperimentName;
        @event.ExperimentRefId = _snapShot.ExperimentRefId;
        @event.ExperimentCreated = _snapShot.ExperimentCreated;        
        @event.HardwareDataReductionEnabled = _snapShot.HardwareDataReductionEnabled;
        @event.CellGroups = new List<SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.CellGroup>(
            _snapShot.CellGroups.Select(cellGroup => new SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.CellGroup
                {
                    CellGroupId = cellGroup.Id,
                    CellGroupName = cellGroup.CellGroupName,
                    Cells = new List<SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.Cell>(cellGroup.AssembledCells
                        .Select(cell => new SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.Cell
                        {
                            ExperimentCellId = cell.ExperimentCellId,
                            ChannelId = cell.ChannelId,
                            DeviceId = cell.DeviceId,
                            CellTag = cell.Tag,
                            DeviceName = cell.DeviceName,
                            ChannelName = cell.ChannelName,
                            Electrode1Weight = cell.Electrode1Weight,
                            Electrode2Weight = cell.Electrode2Weight,
                            Scripts = new List<SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.Script>(
                                cellGroup.AssignedComposers.Select(scriptEntity => new SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment.Script
                                {
                                    ComposerName = scriptEntity.ComposerName,
                                    ComposerId = scriptEntity.ComposerId,
                                    PositionInList = scriptEntity.PositionInList,
                                    ScriptId = scriptEntity.ScriptId,
                                    GraphColumnId = scriptEntity.GraphColumnId,
                                    GraphColumnTemplateId = scriptEntity.GraphColumnTemplateId,
                                    IsProgressPossible = scriptEntity.IsProgressPossible,
                                    ScriptType = scriptEntity.ScriptType
                                    
                                }))
                        }))
                }));
        AddEvent(@event);
    }

    #region Hydrate

    /// <summary>
    /// Sets the experiment-level fields the StartExperiment event later copies.
    /// </summary>
    private void Hydrate(ExperimentCreated @event)
    {
        _snapShot.ExperimentName = @event.Name;
        _snapShot.ExperimentRefId = @event.RefId;
        _snapShot.ExperimentCreated = @event.Created;
        _snapShot.HardwareDataReductionEnabled = @event.HardwareDataReductionEnabled;
    }
    
    /// <summary>
    /// The only place the completeness flag that gates StartExperiment is written.
    /// </summary>
    private void Hydrate(ExperimentStateChanged @event)
    {
        _snapShot.IsExperimentDefinitionComplete = @event.IsExperimentDefinitionReadyForStart;
    }
    
    private void Hydrate(ExperimentRenamed @event)
    {
        _snapShot.ExperimentName = @event.Name;
    }
    
    private void Hydrate(ExperimentRefIdChanged @event)
    {
        _snapShot.ExperimentRefId = @event.RefId;
    }

    /// <summary>
    /// The event carries no value; its type alone sets the flag, and the disabled event below
    /// clears it.
    /// </summary>
    private void Hydrate(HardwareDataReductionEnabled @event)
    {
        _snapShot.HardwareDataReductionEnabled = true;
    }
        
    private void Hydrate(HardwareDataReductionDisabled @event)
    {
        _snapShot.HardwareDataReductionEnabled = false;
    }

    /// <summary>
    /// Each single-material change marks its matching Set flag true along with the id and name; the
    /// flags are only ever set to true in these hydrators.
    /// </summary>
    private void Hydrate(CellsCompositionLowerPlungerChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.LowerPlungerSet = true;
        
        cellGroup.Composition.LowerPlungerId = @event.MaterialId;
        cellGroup.Composition.LowerPlungerName = @event.Name;
    }
    
    private void Hydrate(CellsCompositionUpperPlungerChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.UpperPlungerSet = true;
        cellGroup.Composition.UpperPlungerId = @event.MaterialId;
        cellGroup.Composition.UpperPlungerName = @event.Name;
    }
    
    private void Hydrate(CellsCompositionSealingRingChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.SealingRingSet = true;
        cellGroup.Composition.SealingRingId = @event.MaterialId;
        cellGroup.Composition.SealingRingName = @event.Name;

    }
    
    private void Hydrate(CellsCompositionElectrode1Changed @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.Electrode1Set = true;
        cellGroup.Composition.Electrode1Id = @event.MaterialId;
        cellGroup.Composition.Electrode1Name = @event.Name;

    }
    
    private void Hydrate(CellsCompositionElectrode2Changed @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.Electrode2Set = true;
        cellGroup.Composition.Electrode2Id = @event.MaterialId;
        cellGroup.Composition.Electrode2Name = @event.Name;
    }
    
    /// <summary>
    /// The insulation sleeve event writes the Seperator fields; CellsCompositionChanged uses the
    /// same mapping.
    /// </summary>
    private void Hydrate(CellsCompositionInsulationSleeveChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.SeperatorSet = true;
        cellGroup.Composition.SeperatorId = @event.MaterialId;
        cellGroup.Composition.SeperatorName = @event.Name;
    }
    
    private void Hydrate(CellsCompositionElectrolyteChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.ElectrolyteSet = true;
        cellGroup.Composition.ElectrolyteId = @event.MaterialId;
        cellGroup.Composition.ElectrolyteName = @event.Name;
    }
    /// <summary>
    /// Marks the volume as set alongside the value.
    /// </summary>
    private void Hydrate(CellsCompositionElectrolyteVolumeChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.Composition.ElectrolyteVolumeSet = true;
        cellGroup.Composition.ElectrolyteVolume = @event.ElectrolyteVolume;
    }
    
    /// <summary>
    /// Replaces every material and the volume in one step. Each material object is dereferenced
    /// directly, so each must be present in the event.
    /// </summary>
    private void Hydrate(CellsCompositionChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        
        cellGroup.Composition.ElectrolyteVolume = @event.ElectrolyteVolume;
        
        cellGroup.Composition.ElectrolyteId = @event.ElectrolyteMaterial.MaterialId;
        cellGroup.Composition.ElectrolyteName = @event.ElectrolyteMaterial.Name;
        
        cellGroup.Composition.SeperatorId = @event.InsulationSleeveMaterial.MaterialId;
        cellGroup.Composition.SeperatorName = @event.InsulationSleeveMaterial.Name;
        
        cellGroup.Composition.Electrode1Id = @event.Electrode1Material.MaterialId;
        cellGroup.Composition.Electrode1Name = @event.Electrode1Material.Name;
        
        cellGroup.Composition.Electrode2Id = @event.Electrode2Material.MaterialId;
        cellGroup.Composition.Electrode2Name = @event.Electrode2Material.Name;
        
        cellGroup.Composition.SealingRingId = @event.SealingRingMaterial.MaterialId;
        cellGroup.Composition.SealingRingName = @event.SealingRingMaterial.Name;

        cellGroup.Composition.UpperPlungerId = @event.UpperPlungerMaterial.MaterialId;
        cellGroup.Composition.UpperPlungerName = @event.UpperPlungerMaterial.Name;
        
        cellGroup.Composition.LowerPlungerId = @event.LowerPlungerMaterial.MaterialId;
        cellGroup.Composition.LowerPlungerName = @event.LowerPlungerMaterial.Name;

        // The chained assignment sets all eight Set flags to true at once.
        cellGroup.Composition.ElectrolyteVolumeSet = cellGroup.Composition.ElectrolyteSet = cellGroup.Composition.SeperatorSet = cellGroup.Composition.Electrode1Set = cellGroup.Composition.Electrode2Set = cellGroup.Composition.SealingRingSet = cellGroup.Composition.UpperPlungerSet = cellGroup.Composition.LowerPlungerSet = true;
    }

    /// <summary>
    /// The group starts with only its id; its name arrives through CellGroupRenamed.
    /// </summary>
    private void Hydrate(CellGroupCreated @event)
    {
        _snapShot.CellGroups.Add(new CellGroupEntity(@event.CellGroupId));
    }
    
    private void Hydrate(CellGroupRenamed @event)
    {
        _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId).CellGroupName = @event.Name;
    }

    /// <summary>
    /// Removing the group also drops its cells and composers from the snapshot, so later events
    /// naming this group id would fail their Single lookup.
    /// </summary>
    private void Hydrate(CellGroupDeleted @event)
    {
        var cellGroupEntity = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        _snapShot.CellGroups.Remove(cellGroupEntity);
    }

    /// <summary>
    /// Only the deleted flag is set; the snapshot contents stay as they were.
    /// </summary>
    private void Hydrate(ExperimentDeleted @event)
    {
        IsDeleted = true;
    }

    /// <summary>
    /// How cells are added or removed is left to the group entity.
    /// </summary>
    private void Hydrate(CellGroupNumberOfCellsAdded @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.AddNumberOfCells(@event.NumberOfCells);
    }

    private void Hydrate(CellGroupNumberOfCellsRemoved @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.RemoveNumberOfCells(@event.NumberOfCells);
    }
    
    /// <summary>
    /// Appends the composer at the end of the list while storing the position from the event;
    /// ExecutionOrderChanged is what moves entries within the list.
    /// </summary>
    private void Hydrate(ExperimentComposerAdded @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        cellGroup.AssignedComposers.Add(new ScriptEntity
        {
            ComposerId = @event.ComposerId,
            IsComplete = @event.IsComposerComplete,
            ScriptId = @event.ScriptId,
            ComposerName = @event.ComposerName,
            GraphColumnId = @event.GraphColumnId,
            GraphColumnTemplateId = @event.GraphColumnTemplateId,
            ScriptType = @event.ScriptType,
            IsProgressPossible = @event.IsProgressPossible,
            PositionInList = @event.PositionInList
        });
    }

    /// <summary>
    /// Single requires the composer to be assigned exactly once in the group; the remaining entries
    /// keep their stored PositionInList values.
    /// </summary>
    private void Hydrate(ExperimentComposerRemoved @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        var assignedComposerEntity = cellGroup.AssignedComposers.Single(item => item.ComposerId == @event.ComposerId);
        cellGroup.AssignedComposers.Remove(assignedComposerEntity);
    }
    
    /// <summary>
    /// Moves the composer to the event's index and records that index on it. For example, with
    /// composers [A, B, C] and C moved to 0, oldIndex is 2, Move(2, 0) gives [C, A, B], and
    /// C.PositionInList becomes 0.
    /// </summary>
    private void Hydrate(ExecutionOrderChanged @event)
    {
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == @event.CellGroupId);
        var movedScript = cellGroup.AssignedComposers.Single(item => item.ComposerId == @event.ComposerId);
        // The index is taken from a ToList copy because it is needed as a plain list index for
        // Move.
        var oldIndex = cellGroup.AssignedComposers.ToList().IndexOf(movedScript);
        if (oldIndex != @event.PositionInList)
        {
            cellGroup.AssignedComposers.Move(oldIndex,@event.PositionInList);
        }
        // Written even when the index did not change; only the moved composer's PositionInList is
        // updated, not those of the entries it shifted.
        movedScript.PositionInList = @event.PositionInList;
    }
    #endregion Hydrate
}
