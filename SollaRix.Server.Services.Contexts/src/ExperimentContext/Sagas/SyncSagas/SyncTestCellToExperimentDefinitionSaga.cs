/*
 * Mirrors test cell events onto the experiment definition aggregate by turning each event into one
 * or two commands addressed to the experiment named in the event. The constructor keeps one
 * handler per command, registers the saga with its position store and a projection over
 * TestCellAggregate, and binds one private HandleAsync overload to each of twelve event types.
 * Each overload returns without sending anything while RestoreRunning is set, and each command it
 * builds carries the event's correlation id and IgnoreConcurrency set to true. Where an event
 * yields two commands, the first is awaited before the second is built, so their order is fixed.
 */
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCellInExperiment;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SyncSagas;

public class SyncTestCellToExperimentDefinitionSaga : SagaBase
{
    /// <summary>
    /// Command handlers for the experiment definition side; the HandleAsync overloads below fill a
    /// command from an event and pass it to one or two of these, returning or awaiting the
    /// handler's task.
    /// </summary>
    private readonly IHandleCommand<ExperimentDeleteTestCell> _experimentDeleteTestCell;
    private readonly IHandleCommand<ExperimentChangeTestCellState> _experimentChangeTestCellState;
    private readonly IHandleCommand<ExperimentChangeTestCellTag> _experimentChangeTestCellTag;
    private readonly IHandleCommand<ExperimentCreateTestCellInExperiment> _experimentCreateTestCellInExperiment;
    private readonly IHandleCommand<ExperimentDisassembleTestCell> _experimentDisassembleTestCell;
    private readonly IHandleCommand<ExperimentRemoveAvailableTestCell> _experimentRemoveAvailableTestCell;
    private readonly IHandleCommand<ExperimentStartTestCell> _experimentStartTestCell;
    private readonly IHandleCommand<ExperimentRenameTestCellChannel> _experimentRenameTestCellChannel;
    private readonly IHandleCommand<ExperimentFinishCreateCellGroup> _experimentFinishCreateCellGroup;
    private readonly IHandleCommand<ExperimentFinishChangeNumberOfCells> _experimentFinishChangeNumberOfCells;
    private readonly IHandleCommand<DuplicateExperimentFinish> _duplicateExperimentFinishHandler;
    private readonly IHandleCommand<AssignCell> _assignCellHandler;
    private readonly IHandleCommand<RemoveCellAssignment> _removeCellAssignmentHandler;
    private readonly IHandleCommand<ExperimentRemoveTestCell> _removeTestCellHandler;
    private readonly IHandleCommand<ExperimentInsertTestCell> _insertTestCellHandler;

    public SyncTestCellToExperimentDefinitionSaga(
        ICatchupSubscriptionHandler subscription,
        ILogger<SyncTestCellToExperimentDefinitionSaga> logger,
        IHandleCommand<ExperimentDeleteTestCell> experimentDeleteTestCell,
        IHandleCommand<ExperimentChangeTestCellState> experimentChangeTestCellState,
        IHandleCommand<ExperimentChangeTestCellTag> experimentChangeTestCellTag,
        IHandleCommand<ExperimentCreateTestCellInExperiment> experimentCreateTestCellInExperiment,
        IHandleCommand<ExperimentDisassembleTestCell> experimentDisassembleTestCell,
        IHandleCommand<ExperimentRemoveAvailableTestCell> experimentRemoveAvailableTestCell,
        IHandleCommand<ExperimentStartTestCell> experimentStartTestCell,
        IHandleCommand<ExperimentRenameTestCellChannel> experimentRenameTestCellChannel,
        IHandleCommand<AssignCell> assignCellHandler,
        IHandleCommand<RemoveCellAssignment> removeCellAssignmentHandler,
        IHandleCommand<ExperimentRemoveTestCell> removeTestCellHandler,
        IHandleCommand<ExperimentInsertTestCell> insertTestCellHandler,
        IHandleCommand<ExperimentFinishCreateCellGroup> experimentFinishCreateCellGroup,
        IHandleCommand<ExperimentFinishChangeNumberOfCells>
            experimentFinishChangeNumberOfCells,
        IHandleCommand<DuplicateExperimentFinish> duplicateExperimentFinishHandler,
        IAggregatePositionRepository<SyncTestCellToExperimentDefinitionSaga> position,
        IMediator mediator,
        SagaSettings settings)
        : base(
            subscription,
            logger,
            mediator,
            settings)
    {
        _experimentDeleteTestCell = experimentDeleteTestCell;
        _experimentChangeTestCellState = experimentChangeTestCellState;
        _experimentChangeTestCellTag = experimentChangeTestCellTag;
        _experimentCreateTestCellInExperiment = experimentCreateTestCellInExperiment;
        _experimentDisassembleTestCell = experimentDisassembleTestCell;
        _experimentRemoveAvailableTestCell = experimentRemoveAvailableTestCell;
        _experimentStartTestCell = experimentStartTestCell;
        _experimentRenameTestCellChannel = experimentRenameTestCellChannel;
        _experimentFinishCreateCellGroup = experimentFinishCreateCellGroup;
        _experimentFinishChangeNumberOfCells = experimentFinishChangeNumberOfCells;
        _duplicateExperimentFinishHandler = duplicateExperimentFinishHandler;
        _assignCellHandler = assignCellHandler;
        _removeCellAssignmentHandler = removeCellAssignmentHandler;
        _removeTestCellHandler = removeTestCellHandler;
        _insertTestCellHandler = insertTestCellHandler;

        // Registers the saga with its stored position and with projection settings that name
        // TestCellAggregate as the source and this saga as the consumer.
        Register(
            position,
            new ProjectionSettings(
                typeof(TestCellAggregate),
                typeof(SyncTestCellToExperimentDefinitionSaga)));

        // Each registration names an event type, and C# overload resolution binds it to the
        // private HandleAsync taking that type; adding an event here needs a matching overload
        // below.
        subscription.RegisterEventHandler<TestCellStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellInExperimentCreated>(HandleAsync);
        subscription.RegisterEventHandler<TestCellDeleted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellTagChanged>(HandleAsync);
        subscription.RegisterEventHandler<TestCellDisassembled>(HandleAsync);
        subscription.RegisterEventHandler<TestCellExperimentStarted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellChannelRenamed>(HandleAsync);
        subscription.RegisterEventHandler<TestCellInserted>(HandleAsync);
        subscription.RegisterEventHandler<TestCellRemoved>(HandleAsync);
        subscription.RegisterEventHandler<TestCellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<TestCellCreateCellGroupFinished>(HandleAsync);
        subscription.RegisterEventHandler<TestCellChangeNumberOfCellsFinished>(HandleAsync);
    }

    /// <summary>
    /// Forwards a test cell state change to the experiment that holds the cell, copying both the
    /// new state and the acceptable transitions.
    /// </summary>
    private Task HandleAsync(TestCellStateChanged @event)
    {
        // While RestoreRunning is true the event is skipped and no command is sent, so events read
        // during a restore do not issue commands again.
        if (RestoreRunning)
            return Task.CompletedTask;

        // An empty ExperimentId means the cell belongs to no experiment, so there is no aggregate
        // to address and nothing is sent.
        if (@event.ExperimentId == Guid.Empty)
            return Task.CompletedTask;

        // The ids swap roles: the event's AggregateId is the test cell, while the command's
        // AggregateId must be the experiment; for example, an event on cell C with ExperimentId E
        // becomes a command on E with TestCellId C.
        var command = @event.ToCommand<ExperimentChangeTestCellState>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AcceptableTestCellTransitionsEnum = @event.AcceptableTestCellTransitionsEnum;
        command.TestCellStateEnum = @event.TestCellStateEnum;
        command.AggregateId = @event.ExperimentId;
        command.TestCellId = @event.AggregateId;

        return _experimentChangeTestCellState.HandleAsync(command);
    }

    /// <summary>
    /// Unlike most handlers here, this one has no empty ExperimentId check, so the command is sent
    /// to whatever experiment id the event carries.
    /// </summary>
    private Task HandleAsync(TestCellInExperimentCreated @event)
    {
        if (RestoreRunning)
            return Task.CompletedTask;

        var command = @event.ToCommand<ExperimentCreateTestCellInExperiment>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.TestCellId = @event.AggregateId;
        command.AggregateId = @event.ExperimentId;
        command.CellGroupId = @event.CellGroupId;
        command.CellTag = @event.CellTag;
        command.ExperimentCellId = @event.ExperimentCellId;
        command.Electrode1Weight = @event.Electrode1Weight;
        command.Electrode2Weight = @event.Electrode2Weight;

        return _experimentCreateTestCellInExperiment.HandleAsync(command);
    }

    /// <summary>
    /// Handles two separate links the deleted cell may have, one to an experiment that lists it as
    /// available and one to an experiment that holds it.
    /// </summary>
    private async Task HandleAsync(TestCellDeleted @event)
    {
        if (RestoreRunning)
            return;

        // The available link is checked apart from ExperimentId: with AvailableInExperimentId A
        // and ExperimentId empty, only the removal from A's available list runs and the method
        // then returns.
        if (@event.AvailableInExperimentId != Guid.Empty)
        {
            var removeAvailableCommand = @event.ToCommand<ExperimentRemoveAvailableTestCell>(this);
            removeAvailableCommand.IgnoreConcurrency = true;
            removeAvailableCommand.CorrelationId = @event.CorrelationId;
            removeAvailableCommand.AggregateId = @event.AvailableInExperimentId;
            // The cell group comes from the available-in fields, not from CellGroupId, because the
            // available experiment and group may differ from the ones that hold the cell.
            removeAvailableCommand.CellGroupId = @event.AvailableInCellGroupId;
            removeAvailableCommand.TestCellId = @event.AggregateId;

            await _experimentRemoveAvailableTestCell.HandleAsync(
                    removeAvailableCommand)
                .ConfigureAwait(false);
        }

        // Reached after any removal from the available list, so a cell with both links is first
        // taken off the available list and then deleted from its experiment.
        if (@event.ExperimentId == Guid.Empty)
            return;

        var command = @event.ToCommand<ExperimentDeleteTestCell>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.CellGroupId = @event.CellGroupId;
        command.TestCellId = @event.AggregateId;

        await _experimentDeleteTestCell.HandleAsync(
                command)
            .ConfigureAwait(false);
    }

    private Task HandleAsync(TestCellTagChanged @event)
    {
        if (RestoreRunning)
            return Task.CompletedTask;

        if (@event.ExperimentId == Guid.Empty)
            return Task.CompletedTask;

        var command = @event.ToCommand<ExperimentChangeTestCellTag>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.TestCellId = @event.AggregateId;
        command.CellTag = @event.CellTag;

        return _experimentChangeTestCellTag.HandleAsync(command);
    }

    /// <summary>
    /// Follows the same two-step shape as the delete handler: first drop the cell from any
    /// experiment that lists it as available, then, if it belongs to an experiment, send the
    /// disassemble command there.
    /// </summary>
    private async Task HandleAsync(TestCellDisassembled @event)
    {
        if (RestoreRunning)
            return;

        if (@event.AvailableInExperimentId != Guid.Empty)
        {
            var removeAvailableCommand = @event.ToCommand<ExperimentRemoveAvailableTestCell>(this);
            removeAvailableCommand.IgnoreConcurrency = true;
            removeAvailableCommand.CorrelationId = @event.CorrelationId;
            removeAvailableCommand.AggregateId = @event.AvailableInExperimentId;
            removeAvailableCommand.CellGroupId = @event.AvailableInCellGroupId;
            removeAvailableCommand.TestCellId = @event.AggregateId;

            await _experimentRemoveAvailableTestCell.HandleAsync(
                    removeAvailableCommand)
                .ConfigureAwait(false);
        }

        if (@event.ExperimentId == Guid.Empty)
            return;

        var command = @event.ToCommand<ExperimentDisassembleTestCell>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.CellGroupId = @event.CellGroupId;
        command.TestCellId = @event.AggregateId;

        await _experimentDisassembleTestCell.HandleAsync(
                command)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Always sends both commands with no empty-id check: the cell is first taken off the available
    /// list of the experiment it starts in, then started there with its device and channel.
    /// </summary>
    private async Task HandleAsync(TestCellExperimentStarted @event)
    {
        if (RestoreRunning)
            return;

        var removeAvailableCommand = @event.ToCommand<ExperimentRemoveAvailableTestCell>(this);
        removeAvailableCommand.IgnoreConcurrency = true;
        removeAvailableCommand.CorrelationId = @event.CorrelationId;
        // Both commands address ExperimentId and CellGroupId, the same experiment the cell now
        // starts in.
        removeAvailableCommand.AggregateId = @event.ExperimentId;
        removeAvailableCommand.CellGroupId = @event.CellGroupId;
        removeAvailableCommand.TestCellId = @event.AggregateId;

        await _experimentRemoveAvailableTestCell.HandleAsync(
                removeAvailableCommand)
            .ConfigureAwait(false);

        var command = @event.ToCommand<ExperimentStartTestCell>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        // The test cell id is read from the event's TestCellId field here, while the removal
        // command above uses the event's AggregateId.
        command.TestCellId = @event.TestCellId;
        command.DeviceId = @event.DeviceId;
        command.ChannelId = @event.ChannelId;
        command.DeviceName = @event.DeviceName;
        command.ChannelName = @event.ChannelName;

        await _experimentStartTestCell.HandleAsync(
                command)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Renames the channel inside the experiment only when the cell is in one; the restore check
    /// and the empty-id check share one condition.
    /// </summary>
    private Task HandleAsync(TestCellChannelRenamed @event)
    {
        if (RestoreRunning || @event.ExperimentId == Guid.Empty)
            return Task.CompletedTask;

        var command = @event.ToCommand<ExperimentRenameTestCellChannel>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.TestCellId = @event.AggregateId;
        command.ChannelName = @event.ChannelName;

        return _experimentRenameTestCellChannel.HandleAsync(command);
    }

    /// <summary>
    /// Needs both an experiment and a cell group; if either id is empty nothing is sent, since both
    /// commands below address a group inside the experiment.
    /// </summary>
    private async Task HandleAsync(TestCellInserted @event)
    {
        if (RestoreRunning || @event.ExperimentId == Guid.Empty || @event.CellGroupId == Guid.Empty)
            return;

        // The cell is inserted into the group first and awaited, so the assignment that follows is
        // applied after the insertion.
        var insertTestCellInGroup = @event.ToCommand<ExperimentInsertTestCell>(this);
        insertTestCellInGroup.IgnoreConcurrency = true;
        insertTestCellInGroup.CorrelationId = @event.CorrelationId;
        insertTestCellInGroup.AggregateId = @event.ExperimentId;
        insertTestCellInGroup.TestCellId = @event.AggregateId;
        insertTestCellInGroup.ChannelName = @event.ChannelName;
        insertTestCellInGroup.ChannelId = @event.ChannelId;
        insertTestCellInGroup.DeviceId = @event.DeviceId;
        insertTestCellInGroup.InsertedStateEnum = @event.InsertedStateEnum;

        await _insertTestCellHandler.HandleAsync(
                insertTestCellInGroup)
            .ConfigureAwait(false);

        // The assignment names the experiment cell slot, channel and device but not the test cell
        // id.
        var assignCommand = @event.ToCommand<AssignCell>(this);
        assignCommand.AggregateId = @event.ExperimentId;
        assignCommand.ExperimentCellId = @event.ExperimentCellId;
        assignCommand.ChannelId = @event.ChannelId;
        assignCommand.DeviceId = @event.DeviceId;
        assignCommand.IgnoreConcurrency = true;
        assignCommand.CorrelationId = @event.CorrelationId;
        assignCommand.CellGroupId = @event.CellGroupId;
        // Marks the assignment as made automatically by this saga rather than taken from an
        // assigned event.
        assignCommand.AutoAssigned = true;

        await _assignCellHandler.HandleAsync(
                assignCommand)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Undoes an insertion in reverse order: the slot's assignment is removed first, then the cell
    /// is removed from the group, each awaited in turn.
    /// </summary>
    private async Task HandleAsync(TestCellRemoved @event)
    {
        // As with insertion, both the experiment and the cell group ids must be set or nothing is
        // sent.
        if (RestoreRunning || @event.ExperimentId == Guid.Empty || @event.CellGroupId == Guid.Empty)
            return;

        var removeAssignmentCommand = @event.ToCommand<RemoveCellAssignment>(this);
        removeAssignmentCommand.IgnoreConcurrency = true;
        removeAssignmentCommand.CorrelationId = @event.CorrelationId;
        removeAssignmentCommand.AggregateId = @event.ExperimentId;
        removeAssignmentCommand.CellGroupId = @event.CellGroupId;
        removeAssignmentCommand.ExperimentCellId = @event.ExperimentCellId;
        // Flags the removal as automatic, matching the AutoAssigned flag set on the insertion
        // path.
        removeAssignmentCommand.AutoRemoved = true;

        await _removeCellAssignmentHandler.HandleAsync(
                removeAssignmentCommand)
            .ConfigureAwait(false);

        var removeTestCellInGroup = @event.ToCommand<ExperimentRemoveTestCell>(this);
        removeTestCellInGroup.IgnoreConcurrency = true;
        removeTestCellInGroup.CorrelationId = @event.CorrelationId;
        removeTestCellInGroup.AggregateId = @event.ExperimentId;
        removeTestCellInGroup.TestCellId = @event.AggregateId;
        removeTestCellInGroup.InsertedStateEnum = @event.InsertedStateEnum;

        await _removeTestCellHandler.HandleAsync(
                removeTestCellInGroup)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Only automatic assignments are forwarded; an event with AutoAssigned false returns at once
    /// and sends no command.
    /// </summary>
    private Task HandleAsync(TestCellAssigned @event)
    {
        if (RestoreRunning || !@event.AutoAssigned)
            return Task.CompletedTask;

        var assignCommand = @event.ToCommand<AssignCell>(this);
        assignCommand.AggregateId = @event.ExperimentId;
        assignCommand.ExperimentCellId = @event.ExperimentCellId;
        assignCommand.ChannelId = @event.ChannelId;
        assignCommand.DeviceId = @event.DeviceId;
        assignCommand.IgnoreConcurrency = true;
        assignCommand.CorrelationId = @event.CorrelationId;
        assignCommand.CellGroupId = @event.CellGroupId;
        // Always true at this point because of the early return, so the forwarded command is
        // always flagged as automatic.
        assignCommand.AutoAssigned = @event.AutoAssigned;
        // Unlike the insertion path, this command also carries the channel and device names from
        // the event.
        assignCommand.ChannelName = @event.ChannelName;
        assignCommand.DeviceName = @event.DeviceName;

        return _assignCellHandler.HandleAsync(
            assignCommand);
    }

    /// <summary>
    /// Tells the experiment that creating the given cell group has finished; no empty-id check is
    /// made here.
    /// </summary>
    private Task HandleAsync(TestCellCreateCellGroupFinished @event)
    {
        if (RestoreRunning)
            return Task.CompletedTask;

        var command = @event.ToCommand<ExperimentFinishCreateCellGroup>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.CellGroupId = @event.CellGroupId;

        return _experimentFinishCreateCellGroup.HandleAsync(command);
    }

    /// <summary>
    /// Finishes a change to the number of cells in a group and, when the event asks for it, also
    /// finishes duplicating the experiment.
    /// </summary>
    private async Task HandleAsync(TestCellChangeNumberOfCellsFinished @event)
    {
        if (RestoreRunning)
            return;

        var command = @event.ToCommand<ExperimentFinishChangeNumberOfCells>(this);
        command.IgnoreConcurrency = true;
        command.CorrelationId = @event.CorrelationId;
        command.AggregateId = @event.ExperimentId;
        command.CellGroupId = @event.CellGroupId;

        // Awaited before the flag is checked, so the duplicate-finish command is only sent once
        // the group change has been handled.
        await _experimentFinishChangeNumberOfCells.HandleAsync(command).ConfigureAwait(false);

        // The duplicate-finish command is built with an object initializer instead of ToCommand
        // and carries only the correlation id, concurrency flag and experiment id.
        if (@event.CopyExperimentFinish)
        {
            //do this at the end
            await _duplicateExperimentFinishHandler.HandleAsync(
                new DuplicateExperimentFinish
                {
                    IgnoreConcurrency = true,
                    CorrelationId = @event.CorrelationId,
                    AggregateId = @event.ExperimentId
                }).ConfigureAwait(false);
        }
    }
}
