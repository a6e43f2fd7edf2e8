/*
 * Validates test-cell operations against the aggregate's snapshot and emits the domain events that
 * remove cells, record a group's composition and track completeness of cell groups and of the
 * experiment. The validation helpers look up a cell in _snapShot and hand a missing cell to
 * AddErrorIfTestCellDoesNotExist. Otherwise they add a ValidationFailure with a fixed error code
 * when the checked flag is set. The event-producing methods take the previous event, derive the
 * next one with ToEvent, register it with AddEvent and return the result, so a caller can thread
 * one chain through several steps. The completeness checks recompute one group flag and raise
 * CellGroupStateChanged only when it differs from the stored value, then recheck whether the whole
 * experiment is ready.
 */
using System;
using System.Linq;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment;
using FluentValidation;
using FluentValidation.Results;
using CommandCellsCompositionItem = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup.CellsCompositionItem;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public partial class ExperimentDefinitionAggregate : AggregateBase
{
    /// <summary>
    /// An error is raised only for a cell that is listed as available and flagged reusable. An
    /// unknown cell goes to the not-exist check instead, and a non-reusable cell passes silently.
    /// </summary>
    private void AddErrorIfTestCellIsReusable(ITestCellId command)
    {
        // SingleOrDefault throws if two available entries share the TestCellId, so this lookup
        // needs ids to be unique in AvailableCells.
        var availableTestCellEntity =
            _snapShot.AvailableCells.SingleOrDefault(item => item.TestCellId == command.TestCellId);

        if (availableTestCellEntity is null)
        {
            AddErrorIfTestCellDoesNotExist(command.TestCellId);
            return;
        }

        if (!availableTestCellEntity.IsReusable) return;

        // The tag is read from TestCells, not AvailableCells, and Single throws if the cell is
        // available but absent from TestCells.
        var cellTag = _snapShot.TestCells.Single(item => item.TestCellId == command.TestCellId).CellTag;

        // The failure is reported against the "ElectrodeWeight" property, so this check is what
        // blocks electrode-weight changes on reusable cells.
        AddValidationFailure(new ValidationFailure("ElectrodeWeight",
            $"TestCell {cellTag} is reusable. You must disassemble it first before you can change electrode weight.")
        { ErrorCode = "ExperimentDefinitionAggregate_11" });
    }

    /// <summary>
    /// This and the next two checks share one shape: find the cell by ExperimentCellId, pass a
    /// missing cell's id to the not-exist check, and otherwise add one failure with its own error
    /// code when the flag is set. errorMsg is appended after the fixed sentence, and a null value
    /// interpolates as an empty string.
    /// </summary>
    private void AddErrorIfTestCellHasPatButton(IExperimentCellId command, string? errorMsg = null)
    {
        var testCellEntity = _snapShot.TestCells.SingleOrDefault(item => item.ExperimentCellId == command.ExperimentCellId);

        if (testCellEntity is null)
        {
            AddErrorIfTestCellDoesNotExist(command.ExperimentCellId);
            return;
        }

        if (!testCellEntity.HasPatButton) return;

        AddValidationFailure(new ValidationFailure("TestCellId",
                $"TestCell {testCellEntity.CellTag} has pat button. {errorMsg}")
            { ErrorCode = "ExperimentDefinitionAggregate_8" });
    }

    /// <summary>
    /// A cell counts as assigned to a channel whenever ChannelId is anything other than Guid.Empty,
    /// and the message names the entity's ChannelName.
    /// </summary>
    private void AddErrorIfTestCellsChannelIdIsSet(IExperimentCellId command, string? errorMsg = null)
    {
        var testCellEntity = _snapShot.TestCells.SingleOrDefault(item => item.ExperimentCellId == command.ExperimentCellId);

        if (testCellEntity is null)
        {
            AddErrorIfTestCellDoesNotExist(command.ExperimentCellId);
            return;
        }

        if (testCellEntity.ChannelId == Guid.Empty) return;

        AddValidationFailure(new ValidationFailure("TestCellId",
                $"TestCell {testCellEntity.CellTag} is already assigned to {testCellEntity.ChannelName}. {errorMsg}")
            { ErrorCode = "ExperimentDefinitionAggregate_9" });
    }

    /// <summary>
    /// Fails only when the AutoAssigned flag on the snapshot entity is true.
    /// </summary>
    private void AddErrorIfTestCellWasAutoAssigned(IExperimentCellId command, string? errorMsg = null)
    {
        var testCellEntity = _snapShot.TestCells.SingleOrDefault(item => item.ExperimentCellId == command.ExperimentCellId);

        if (testCellEntity is null)
        {
            AddErrorIfTestCellDoesNotExist(command.ExperimentCellId);
            return;
        }

        if (!testCellEntity.AutoAssigned) return;

        AddValidationFailure(new ValidationFailure("TestCellId",
                $"TestCell {testCellEntity.CellTag} was automatically assigned. {errorMsg}")
            { ErrorCode = "ExperimentDefinitionAggregate_10" });
    }

    /// <summary>
    /// Tears a group down in a fixed order. Each test cell first has its channel assignment (if
    /// any) and its group membership removed. Every assembled cell is then deleted with a count
    /// decrement, and finally the group's available-cell entries are removed. Each step receives
    /// the event returned by the step before, and the final event is returned.
    /// </summary>
    private ICommunicationObject RemoveAllCells(ICommunicationObject lastCommunicationObject, Guid cellGroupId)
    {
        // ToList fixes the set of cells before the loop, so iteration is not disturbed if the
        // added events change the snapshot collections.
        var testCellEntities = _snapShot.TestCells.Where(entity => entity.CellGroupId == cellGroupId).ToList();
        foreach (var testCellEntity in testCellEntities)
        {
            lastCommunicationObject = RemoveCellAssignment(lastCommunicationObject, testCellEntity);
            lastCommunicationObject = RemoveTestCellFromCellGroup(lastCommunicationObject, testCellEntity);
        }

        // Single throws when the group id is not in the snapshot.
        var cellGroup = _snapShot.CellGroups.Single(item => item.Id == cellGroupId);
        var assembledCellEntities = cellGroup.AssembledCells.ToList();
        // Each assembled cell yields two events, so a group with 3 assembled cells adds 6 events
        // here.
        foreach (var cellEntity in assembledCellEntities) lastCommunicationObject = RemoveAssemblyItem(lastCommunicationObject, cellEntity, cellGroupId);

        var availableTestCellEntities = _snapShot.AvailableCells.Where(item => item.CellGroupId == cellGroupId).ToList();
        foreach (var availableTestCellEntity in availableTestCellEntities) lastCommunicationObject = RemoveAvailableTestCell(lastCommunicationObject, availableTestCellEntity);

        return lastCommunicationObject;
    }

    /// <summary>
    /// alreadyRemoved is copied into the event unchanged, and the default false marks an ordinary
    /// removal.
    /// </summary>
    private ICommunicationObject RemoveAvailableTestCell(ICommunicationObject lastEvent, AvailableTestCellEntity availableTestCellEntity, bool alreadyRemoved = false)
    {
        var @event = ToEvent<ExperimentAvailableTestCellRemoved>(lastEvent);
        @event.CellGroupId = availableTestCellEntity.CellGroupId;
        @event.TestCellId = availableTestCellEntity.TestCellId;
        @event.IsReusable = availableTestCellEntity.IsReusable;
        @event.IsTestCellAlreadyAsAvailableRemoved = alreadyRemoved;

        return AddEvent(@event);
    }

    private ICommunicationObject RemoveCellAssignment(ICommunicationObject lastEvent, TestCellEntity testCellEntity
        , bool isTestCellAlreadyDeleted = false
        , bool isAlreadyDisassembled = false)
    {
        // CellAssignmentRemoved is emitted only for a cell in the Assigned state. Any other state
        // returns lastEvent untouched, so the chain continues from the same point.
        if (testCellEntity.TestCellStateEnum == TestCellStateEnum.Assigned)
        {
            var @event = ToEvent<CellAssignmentRemoved>(lastEvent);
            @event.ExperimentCellId = testCellEntity.ExperimentCellId;
            @event.CellGroupId = testCellEntity.CellGroupId;
            // Device, channel, pat-button and auto-assignment data are copied from the entity as
            // they stand at removal time.
            @event.DeviceId = testCellEntity.DeviceId;
            @event.ChannelId = testCellEntity.ChannelId;
            @event.IsTestCellAlreadyDeleted = isTestCellAlreadyDeleted;
            @event.IsAlreadyDisassembled = isAlreadyDisassembled;
            @event.HasPatButton = testCellEntity.HasPatButton;
            @event.WasAutoAssigned = testCellEntity.AutoAssigned;

            return AddEvent(@event);
        }

        return lastEvent;
    }

    /// <summary>
    /// This overload is for a group's assembled cells, so the group id is passed in. The
    /// TestCellEntity overload takes the id from the entity instead.
    /// </summary>
    private ICommunicationObject RemoveAssemblyItem(ICommunicationObject lastEvent, CellEntity cellEntity, Guid cellGroupId)
    {
        var cellDeleted = ToEvent<CellDeleted>(lastEvent);
        cellDeleted.ExperimentCellId = cellEntity.ExperimentCellId;
        cellDeleted.CellGroupId = cellGroupId;
        // The result of this AddEvent is discarded, but the counter event is derived directly from
        // cellDeleted, so it still follows it in the chain.
        AddEvent(cellDeleted);

        var numberOfCellRemoved = ToEvent<CellGroupNumberOfCellsRemoved>(cellDeleted);
        numberOfCellRemoved.CellGroupId = cellGroupId;
        // The group's cell count is decremented by exactly one for each deleted cell.
        numberOfCellRemoved.NumberOfCells = 1;
        return AddEvent(numberOfCellRemoved);
    }

    private ICommunicationObject RemoveAssemblyItem(ICommunicationObject lastEvent, TestCellEntity testCellEntity)
    {
        var cellDeleted = ToEvent<CellDeleted>(lastEvent);
        cellDeleted.ExperimentCellId = testCellEntity.ExperimentCellId;
        cellDeleted.CellGroupId = testCellEntity.CellGroupId;
        AddEvent(cellDeleted);

        var numberOfCellRemoved = ToEvent<CellGroupNumberOfCellsRemoved>(cellDeleted);
        numberOfCellRemoved.CellGroupId = testCellEntity.CellGroupId;
        numberOfCellRemoved.NumberOfCells = 1;
        return AddEvent(numberOfCellRemoved);
    }

    private ICommunicationObject RemoveTestCellFromCellGroup(ICommunicationObject lastEvent, TestCellEntity testCellEntity
        , bool alreadyDeleted = false
        , bool alreadyDisassembled = false)
    {
        // Besides the caller's flags, the event records the snapshot's
        // IsExperimentExecutionStarted at the moment of removal.
        var @event = ToEvent<ExperimentTestCellFromCellGroupRemoved>(lastEvent);
        @event.TestCellId = testCellEntity.TestCellId;
        @event.ExperimentCellId = testCellEntity.ExperimentCellId;
        @event.CellGroupId = testCellEntity.CellGroupId;
        @event.IsTestCellAlreadyDeleted = alreadyDeleted;
        @event.IsTestCellAlreadyDisassembled = alreadyDisassembled;
        @event.IsExperimentExecutionStarted = _snapShot.IsExperimentExecutionStarted;
        
        return AddEvent(@event);
    }

    /// <summary>
    /// Validates a requested transition against the transitions the cell currently allows. A
    /// missing cell stops here after the not-exist check has recorded its error.
    /// </summary>
    private void CheckTransition(Guid testCellId, AcceptableTestCellTransitionsEnum acceptableTestCellTransitions)
    {
        if (AddErrorIfTestCellDoesNotExist(testCellId)) return;

        var snapShotTestCell = _snapShot.TestCells.Single(item => item.TestCellId == testCellId);

        // HasFlag passes only if every bit of the requested value is also set in the allowed
        // value, and a requested value of zero always passes.
        if (snapShotTestCell.AcceptableTestCellTransitions.HasFlag(acceptableTestCellTransitions)) return;

        // The message lists the requested transition, the allowed transitions and the current
        // state, so the refusal can be traced.
        AddValidationFailure(new ValidationFailure("AcceptableTestCellTransitionsEnum",
            $"Invalid Transition: \"{acceptableTestCellTransitions}\" for testCell {snapShotTestCell.CellTag}, acceptable transitions: {snapShotTestCell.AcceptableTestCellTransitions}, current state: {snapShotTestCell.TestCellStateEnum}")
        { ErrorCode = "ExperimentDefinitionAggregate_6" });
    }

    private ICommunicationObject CheckDescriptionComplete(ICellGroupId command, ICommunicationObject lastEvent)
    {
        var group = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);
        // Description counts as complete once the group has at least one cell: NumberOfCells 0
        // gives false and 2 gives true.
        var isDescriptionComplete = group.NumberOfCells > 0;

        // If the recomputed value equals the stored one, no event is raised and the chain stays at
        // lastEvent. The same short-circuit appears in every Check…Complete method below.
        if (isDescriptionComplete == group.IsComplete.Description) return lastEvent;

        var newEvent = GetChangeEvent(lastEvent, group);
        newEvent.IsDescriptionComplete = isDescriptionComplete;
        return CheckDefinitionCompleteAndAddEvent(newEvent);
    }

    private ICommunicationObject CheckScriptComplete<T>(T command, ICommunicationObject lastEvent) where T : CommandBase, ICellGroupId
    {
        var group = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);

        // Any is needed because All is true on an empty sequence, so a group with no assigned
        // composers is never script-complete.
        var isScriptComplete = group.AssignedComposers.All(item => item.IsComplete) && group.AssignedComposers.Any();
        if (isScriptComplete == group.IsComplete.Script) return lastEvent;

        var newEvent = GetChangeEvent(lastEvent, group);
        newEvent.IsScriptComplete = isScriptComplete;
        return CheckDefinitionCompleteAndAddEvent(newEvent);
    }

    private ICommunicationObject CheckCompositionIsComplete(ICellGroupId command, ICommunicationObject lastEvent)
    {
        var group = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);

        // All eight Set flags must be true, and any single false flag makes the composition
        // incomplete.
        var isCompositionComplete = group.Composition.Electrode1Set
                                    && group.Composition.Electrode2Set
                                    && group.Composition.ElectrolyteSet
                                    && group.Composition.ElectrolyteVolumeSet
                                    && group.Composition.LowerPlungerSet
                                    && group.Composition.SeperatorSet
                                    && group.Composition.UpperPlungerSet
                                    && group.Composition.SealingRingSet;
        if (isCompositionComplete == group.Composition.IsCompositionComplete) return lastEvent;

        var newEvent = GetChangeEvent(lastEvent, group);
        newEvent.IsCompositionComplete = isCompositionComplete;
        return CheckDefinitionCompleteAndAddEvent(newEvent);
    }

    private ICommunicationObject CheckAssemblyComplete(ICellGroupId command, ICommunicationObject lastEvent)
    {
        var group = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);

        // Only assembled cells whose definition is complete are counted. With NumberOfCells 3 and
        // 2 complete cells the result is false, while NumberOfCells 0 with no such cells gives 0
        // == 0, which is true.
        var isAssemblyComplete = group.AssembledCells.Count(item => item.IsDefinitionComplete) == group.NumberOfCells;
        if (isAssemblyComplete == group.IsComplete.Assembly) return lastEvent;

        var newEvent = GetChangeEvent(lastEvent, group);
        newEvent.IsAssemblyComplete = isAssemblyComplete;
        return CheckDefinitionCompleteAndAddEvent(newEvent);
    }

    private ICommunicationObject CheckAssignmentComplete(ICellGroupId command, ICommunicationObject lastEvent)
    {
        var group = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId);

        // Unlike assembly, assignment also requires a non-zero cell count: 0 cells gives false,
        // and 4 of 4 assigned gives true.
        var isAssignmentComplete = group.AssembledCells.Count(item => item.IsAssigned) == group.NumberOfCells
                                   && group.NumberOfCells != 0;
        if (isAssignmentComplete == group.IsComplete.Assignment) return lastEvent;

        var newEvent = GetChangeEvent(lastEvent, group);
        newEvent.IsAssignmentComplete = isAssignmentComplete;
        return CheckDefinitionCompleteAndAddEvent(newEvent);
    }

    /// <summary>
    /// The group event is added first, then experiment readiness is re-evaluated. The return value
    /// is either this event or a following ExperimentStateChanged.
    /// </summary>
    private ICommunicationObject CheckDefinitionCompleteAndAddEvent(CellGroupStateChanged @event)
    {
        AddEvent(@event);
        return CheckExperimentDefinitionComplete(@event);
    }

    /// <summary>
    /// All five stored completeness flags are copied, so the event carries the group's full state,
    /// and callers overwrite only the flag they recomputed. IgnoreConcurrency is set to true on
    /// every such event.
    /// </summary>
    private CellGroupStateChanged GetChangeEvent(ICommunicationObject lastEvent, CellGroupEntity group)
    {
        var @event = ToEvent<CellGroupStateChanged>(lastEvent);
        @event.IgnoreConcurrency = true;
        @event.IsAssignmentComplete = group.IsComplete.Assignment;
        @event.IsAssemblyComplete = group.IsComplete.Assembly;
        @event.IsCompositionComplete = group.IsComplete.Composition;
        @event.IsDescriptionComplete = group.IsComplete.Description;
        @event.IsScriptComplete = group.IsComplete.Script;
        @event.CellGroupId = group.Id;

        return @event;
    }

    private ICommunicationObject CheckExperimentDefinitionComplete(ICommunicationObject lastEvent)
    {
        // The experiment is ready only if it has at least one cell group and every group reports
        // its definition complete, so an empty group list gives false.
        var isDefinitionComplete = _snapShot.CellGroups.Count != 0 &&
                                   _snapShot.CellGroups.All(group => group.IsComplete.Definition);
        // ExperimentStateChanged is raised only when readiness flips; otherwise lastEvent is
        // returned unchanged.
        if (isDefinitionComplete == _snapShot.IsExperimentDefinitionComplete) return lastEvent;

        var @event = ToEvent<ExperimentStateChanged>(lastEvent);
        @event.IsExperimentDefinitionReadyForStart = isDefinitionComplete;

        return AddEvent(@event);
    }

    private CellsCompositionItem GetCellsCompositionItem(CommandCellsCompositionItem item)
    {
        // Only MaterialId and Name are carried over into the event's item type.
        return new CellsCompositionItem { MaterialId = item.MaterialId, Name = item.Name };
    }

    private ICommunicationObject SetCellsComposition<T>(T command, ICommunicationObject lastEvent) where T : ICommand, ICellsCompositionInternal, ICellGroupId
    {
        // If any of the seven material items is null or the electrolyte volume is zero, nothing is
        // emitted and lastEvent is returned without a validation error.
        if (command.Electrode1 == null ||
            command.Electrode2 == null ||
            command.Electrolyte == null ||
            command.UpperPlunger == null ||
            command.LowerPlunger == null ||
            command.InsulationSleeve == null ||
            command.SealingRing == null || command.ElectrolyteVolume == decimal.Zero)
            return lastEvent;

        var @event = ToEvent<CellsCompositionChanged>(lastEvent);
        @event.CellGroupId = command.CellGroupId;
        @event.ElectrolyteVolume = command.ElectrolyteVolume;
        @event.Electrode1Material = GetCellsCompositionItem(command.Electrode1);
        @event.Electrode2Material = GetCellsCompositionItem(command.Electrode2);
        @event.ElectrolyteMaterial = GetCellsCompositionItem(command.Electrolyte);
        @event.InsulationSleeveMaterial = GetCellsCompositionItem(command.InsulationSleeve);
        @event.LowerPlungerMaterial = GetCellsCompositionItem(command.LowerPlunger);
        @event.SealingRingMaterial = GetCellsCompositionItem(command.SealingRing);
        @event.UpperPlungerMaterial = GetCellsCompositionItem(command.UpperPlunger);

        return AddEvent(@event);
    }

    /// <summary>
    /// Announces a test cell as available in the group. The cell tag is taken from the command's
    /// properties list, and the group and experiment names come from the snapshot.
    /// </summary>
    private ICommunicationObject AddTestCellAsAvailable<T>(T command, Guid testCellId, string hash, ICommunicationObject lastEvent, bool isReusable = false) where T :
        ICommand, ITestCellsPropertiesList, ICellGroupId
    {
        // Single throws unless exactly one entry in TestCellsPropertiesList has this testCellId.
        var cellTag = command.TestCellsPropertiesList.Single(item => item.TestCellId == testCellId).TestCellTag;

        var @event = ToEvent<ExperimentAvailableTestCellAdded>(lastEvent);
        @event.TestCellId = testCellId;
        @event.Hash = hash;
        @event.IsReusable = isReusable;
        @event.CellTag = cellTag;
        @event.CellGroupId = command.CellGroupId;
        // Single throws if the command's group id is not present in the snapshot.
        @event.CellGroupName = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId).CellGroupName;
        @event.ExperimentName = _snapShot.ExperimentName;

        return AddEvent(@event);
    }
}
