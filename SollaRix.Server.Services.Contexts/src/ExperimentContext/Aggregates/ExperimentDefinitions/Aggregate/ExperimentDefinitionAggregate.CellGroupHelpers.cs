/*
 * Builds the events for assembling cell groups and appends each one through AddEvent. Every helper
 * takes the previous event as lastEvent, turns it into a new event with ToEvent, fills the event
 * from the command and from the snapshot in _snapShot, and returns what AddEvent gives back. When
 * a helper has nothing to record, it returns lastEvent unchanged. This lets a caller thread a
 * single event chain through several helpers.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;

public partial class ExperimentDefinitionAggregate : AggregateBase
{
    #region Domain specific

    /// <summary>
    /// testCellId must appear exactly once in the command's TestCellsPropertiesList, because each
    /// lookup below uses Single, which throws when there is no match or more than one.
    /// </summary>
    private ICommunicationObject AddTestCellToCellGroup<T>(T command, Guid testCellId, Guid experimentCellId,
        ICommunicationObject lastEvent)
        where T : ICommand, ICellGroupId, ITestCellsPropertiesList
    {
        var cellTag = command.TestCellsPropertiesList.Single(item => item.TestCellId == testCellId).TestCellTag;

        // The tag, transitions, state and PAT-button flag all come from the same list entry, which
        // is looked up again for each field.
        var evt = ToEvent<ExperimentTestCellToCellGroupAdded>(lastEvent);
        evt.CellTag = cellTag;
        evt.CellGroupId = command.CellGroupId;
        evt.ExperimentName = _snapShot.ExperimentName;
        // Throws if command.CellGroupId is not in the snapshot's CellGroups, so the group must
        // already exist before any test cell is added to it.
        evt.CellGroupName = _snapShot.CellGroups.Single(item => item.Id == command.CellGroupId).CellGroupName;
        evt.TestCellId = testCellId;
        evt.ExperimentCellId = experimentCellId;
        evt.AcceptableTestCellTransitions = command.TestCellsPropertiesList.Single(item => item.TestCellId == testCellId)
            .AcceptableTestCellTransitionsEnum;
        evt.TestCellStateEnum =
            command.TestCellsPropertiesList
                .Single(item => item.TestCellId == testCellId)
                .TestCellStateEnum;
        evt.HasPatButton = command.TestCellsPropertiesList
            .Single(item => item.TestCellId == testCellId)
            .HasPatButton;
        return AddEvent(evt);
    }

    private ICommunicationObject ChangeCellGroupCapabilities<T>(T command, ICommunicationObject lastEvent)
        where T : ICommand, ICellGroupId, ITestCellsPropertiesList
    {
        // No event is recorded unless at least one entry has a non-empty Capabilities collection.
        if (!command.TestCellsPropertiesList.Any(testCellPropertyEntity => testCellPropertyEntity.Capabilities.Any()))
        {
            return lastEvent;
        }

        var evt = ToEvent<CellGroupCapabilitiesChanged>(lastEvent);
        evt.CellGroupId = command.CellGroupId;
        // The capabilities are copied from the first entry only, while the check above accepts any
        // entry that has capabilities.
        evt.TestCellCapabilities = command.TestCellsPropertiesList.First().Capabilities;
        return AddEvent(evt);
    }

    private ICommunicationObject AddCell(ICellGroupId command, Guid experimentCellId, ICommunicationObject lastEvent)
    {
        var evt = ToEvent<CellAdded>(lastEvent);
        evt.ExperimentCellId = experimentCellId;
        // A new cell starts with an empty tag and both electrode weights set to 1; nothing in the
        // command sets these values.
        evt.CellTag = string.Empty;
        evt.CellGroupId = command.CellGroupId;
        evt.Electrode1Weight = 1;
        evt.Electrode2Weight = 1;
        return AddEvent(evt);
    }

    #endregion
}
