/*
 * Handles the commands for one device channel in an event-sourced style. Each registered Process
 * handler reads the current ChannelSnapshot, decides which events to add, and passes them to
 * AddEvent. The matching Hydrate handler then folds each event back into that snapshot. The
 * constructors build these handler tables and then either replay stored events or validate a
 * CreateChannel command and emit its first events. Events are chained: each one is built with
 * ToEvent from the command, or from the object AddEvent returned for the event before it. When a
 * command would change nothing, a handler sets ForceSuccessful instead of adding events.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;

public class ChannelAggregate : AggregateBase
{
    /// <summary>
    /// Current channel state, built only from hydrated events; a ChannelCreated event replaces it
    /// wholesale through ResetSnapshot.
    /// </summary>
    private ChannelSnapshot _snapshot;

    /// <summary>
    /// Base constructor that the other two chain to, so the handler tables exist before any replay
    /// or command runs.
    /// </summary>
    public ChannelAggregate(ILogger logger) : base(logger)
    {
        _snapshot = CreateSnapshot<ChannelSnapshot>();
        // Each command type is bound to the Process overload with the matching parameter type,
        // chosen by overload resolution on the generic argument.
        RegisterProcessor<SetChannelUnavailableChannelCommand>(Process);
        RegisterProcessor<InsertCell>(Process);
        RegisterProcessor<RemoveCell>(Process);
        RegisterProcessor<RenameDevice>(Process);
        RegisterProcessor<RenameChannel>(Process);
        RegisterProcessor<ChangeCellInfo>(Process);
        RegisterProcessor<SynchronizeChannel>(Process);
        RegisterProcessor<SetChannelAvailable>(Process);
        RegisterProcessor<ChangeBoardInfo>(Process);
        RegisterProcessor<SynchonizeChannelComplete>(Process);
        RegisterProcessor<RemoveChannel>(Process);
        RegisterProcessor<SyncCellAssignmentToChannel>(Process);
        RegisterProcessor<SyncCellExecutionToChannel>(Process);
        RegisterProcessor<RequestResetChannel>(Process);
        RegisterProcessor<FinishResetChannel>(Process);
        // Only these event types change the snapshot; ChannelSynchronizationCompleted,
        // ChannelRemoved and AssignableCellSynced are emitted below but have no hydrator
        // registered in this class.
        RegisterHydrator<ChannelCreated>(Hydrate);
        RegisterHydrator<ChannelUnavailable>(Hydrate);
        RegisterHydrator<CellRemoved>(Hydrate);
        RegisterHydrator<CellInserted>(Hydrate);
        RegisterHydrator<DeviceRenamed>(Hydrate);
        RegisterHydrator<ChannelRenamed>(Hydrate);
        RegisterHydrator<CellInfoChanged>(Hydrate);
        RegisterHydrator<BoardInfoChanged>(Hydrate);
        RegisterHydrator<ChannelTypeChanged>(Hydrate);
        RegisterHydrator<CapabilitiesChanged>(Hydrate);
        RegisterHydrator<ChannelAvailable>(Hydrate);
        RegisterHydrator<CellAssignmentToChannelSynced>(Hydrate);
        RegisterHydrator<CellExecutionToChannelSynced>(Hydrate);
        RegisterHydrator<ResetFinished>(Hydrate);
        RegisterHydrator<ResetRequested>(Hydrate);
    }

    /// <summary>
    /// Rebuilds state by replaying stored events through the hydrators registered by the base
    /// constructor.
    /// </summary>
    public ChannelAggregate(IEnumerable<IAggregateEvent> events, ILogger logger) : this(logger) =>
        HydrateWith(events);

    public ChannelAggregate(CreateChannel command, ILogger logger) : this(logger)
    {
        AddCommandValidations(command);

        if (!IsValid)
            //returns the aggregate with validation failures embedded
            return;

        // The creation emits ChannelCreated, then ChannelTypeChanged, then CapabilitiesChanged,
        // each built from the previous one; the variable named channelAvailable holds the
        // capabilities event.
        ICommunicationObject previous = command;
        var channelCreated = ToEvent<ChannelCreated>(previous);
        channelCreated.Path = command.Path;
        channelCreated.ChannelName = command.ChannelName;
        channelCreated.ChannelNumber = command.ChannelNumber;
        channelCreated.DeviceId = command.DeviceId;
        channelCreated.DeviceName = command.DeviceName;
        previous = AddEvent(channelCreated);
        var typeChanged = ToEvent<ChannelTypeChanged>(previous);
        typeChanged.Type = command.ChannelType;
        typeChanged.DeviceId = command.DeviceId;
        previous = AddEvent(typeChanged);
        var channelAvailable = ToEvent<CapabilitiesChanged>(previous);
        channelAvailable.ChannelCapabilities = command.ChannelCapabilities;
        channelAvailable.DeviceId = command.DeviceId;
        AddEvent(channelAvailable);
    }

    public override ISnapshot Snapshot
    {
        get => _snapshot;
        // The cast requires a ChannelSnapshot; any other ISnapshot throws InvalidCastException.
        protected set => _snapshot = (ChannelSnapshot) value;
    }

    private void Process(SynchonizeChannelComplete command)
    {
        // Emits the event unconditionally; the snapshot is not consulted.
        var syncCompleted = ToEvent<ChannelSynchronizationCompleted>(command);
        syncCompleted.DeviceId = command.DeviceId;
        AddEvent(syncCompleted);
    }

    private void Process(ChangeBoardInfo command)
    {
        // A new entity is built from the command and compared with the stored board info using ==,
        // so the outcome depends on how BoardInfoEntity defines equality.
        if (new BoardInfoEntity
            {
                BoardId = command.BoardId,
                BoardVerison = command.BoardVersion,
                FirmwareDate = command.FirmwareDate,
                FirmwareVersionNumber = command.FirmwareVersion
            } == _snapshot.BoardInfo)
        {
            // Nothing is added, but the command is still marked successful.
            ForceSuccessful = true;
            return;
        }

        var evt = ToEvent<BoardInfoChanged>(command);
        evt.BoardId = command.BoardId;
        evt.BoardVersion = command.BoardVersion;
        evt.FirmwareDate = command.FirmwareDate;
        evt.FirmwareVersion = command.FirmwareVersion;
        evt.DeviceId = command.DeviceId;
        AddEvent(evt);
    }

    private void Process(SynchronizeChannel command)
    {
        // previous starts as the command, so that when both a type and a capability change occur,
        // the capability event chains from the type event.
        var previous = (ICommunicationObject) command;
        var changeOccurred = false;
        if (_snapshot.Type != command.ChannelType)
        {
            var evt = ToEvent<ChannelTypeChanged>(previous);
            // A null ChannelType that differs from the snapshot is written as the enum's default
            // value.
            evt.Type = command.ChannelType ?? default;
            evt.DeviceId = command.DeviceId;
            previous = AddEvent(evt);
            changeOccurred = true;
        }

        // Capabilities are compared only by the names of their runtime types, sorted and
        // comma-joined. For example, [B, A] and [A, B] both give "A,B" and count as unchanged,
        // while [A, A] against [A] gives "A,A" versus "A" and counts as changed. Property values
        // inside a capability are ignored.
        var capabilitiesNew = string.Join(',', command.Capabilities.Select(item => item.GetType().Name)
            .OrderBy(item => item));
        var capabilitiesPrevious = string.Join(',', _snapshot.Capabilities.Select(item => item.GetType().Name)
            .OrderBy(item => item));
        if (capabilitiesNew != capabilitiesPrevious)
        {
            Logger.LogInformation(
                "Channel {AggregateId} ->Capabilities Changed. Previous Capabilities : {PreviousCapabilities}, new Capabilities : {NewCapabilities}",
                Id, _snapshot.Capabilities.Select(item => item.GetType().Name),
                command.Capabilities.Select(item => item.GetType().Name));
            var evt = ToEvent<CapabilitiesChanged>(previous);
            evt.ChannelCapabilities = command.Capabilities;
            evt.DeviceId = command.DeviceId;
            AddEvent(evt);
            changeOccurred = true;
        }

        // The command succeeds even when neither the type nor the capabilities differ.
        if (!changeOccurred)
            ForceSuccessful = true;
    }

    private void Process(ChangeCellInfo command)
    {
        //if already set don't transmit changes
        if ((!_snapshot.IsAvailable || _snapshot.Cell != null) && _snapshot.Cell.CellTag == command.CellTag)
        {
            Logger.LogDebug("Cell in Channel {ChannelId} already the {CellTag}", Id, _snapshot?.Cell?.CellTag);
            ForceSuccessful = true;
            return;
        }

        if (!IsValid)
            return;

        // When the channel is available and has no cell, a CellInserted with a fresh Guid is
        // emitted first, and CellInfoChanged chains from it.
        var previous = (ICommunicationObject) command;
        if (_snapshot.IsAvailable && _snapshot.Cell == null)
        {
            var insertCell = ToEvent<CellInserted>(previous);
            insertCell.CellId = Guid.NewGuid();
            insertCell.CellTag = command.CellTag;
            insertCell.DeviceId = _snapshot.DeviceId;
            insertCell.DeviceName = _snapshot.DeviceName;
            insertCell.ChannelName = _snapshot.Name;
            AddEvent(insertCell);
            previous = insertCell;
        }

        var infoChanged = ToEvent<CellInfoChanged>(previous);
        infoChanged.CellTag = command.CellTag;
        infoChanged.EepromContent = command.EepromContent;
        // Reads _snapshot.Cell rather than the new insert event's id.
        infoChanged.CellId = _snapshot.Cell.CellId;
        infoChanged.DeviceId = _snapshot.DeviceId;
        infoChanged.DeviceName = _snapshot.DeviceName;
        infoChanged.ChannelName = _snapshot.Name;
        infoChanged.HasPatButton = command.HasPatButton;
        infoChanged.IsAssignable = command.IsAssignable;
        AddEvent(infoChanged);
    }

    private void Process(RenameDevice command)
    {
        var evt = ToEvent<DeviceRenamed>(command);
        evt.DeviceId = command.DeviceId;
        evt.DeviceName = command.DeviceName;
        AddEvent(evt);
    }

    private void Process(RenameChannel command)
    {
        var evt = ToEvent<ChannelRenamed>(command);
        evt.ChannelName = command.ChannelName;
        AddEvent(evt);
    }

    private void Process(RemoveChannel command)
    {
        // Emits up to three events in order: CellRemoved when the channel is not available and
        // holds a cell, ChannelUnavailable only if the channel is not already flagged deleted, and
        // ChannelRemoved every time.
        var previous = (ICommunicationObject) command;
        if (!_snapshot.IsAvailable && _snapshot.Cell != null)
        {
            var cellRemoved = ToEvent<CellRemoved>(previous);
            cellRemoved.CellId = _snapshot.Cell.CellId;
            previous = AddEvent(cellRemoved);
        }

        if (!_snapshot.IsDeleted)
        {
            var unavailable = ToEvent<ChannelUnavailable>(previous);
            unavailable.DeviceId = _snapshot.DeviceId;
            previous = AddEvent(unavailable);
        }


        var removed = ToEvent<ChannelRemoved>(previous);
        removed.DeviceId = _snapshot.DeviceId;
        AddEvent(removed);
    }

    private void Process(SetChannelUnavailableChannelCommand command)
    {
        // Same cell check as RemoveChannel, but ChannelUnavailable is emitted regardless of
        // IsDeleted.
        var previous = (ICommunicationObject) command;
        if (!_snapshot.IsAvailable && _snapshot.Cell != null)
        {
            var cellRemoved = ToEvent<CellRemoved>(previous);
            cellRemoved.CellId = _snapshot.Cell.CellId;
            previous = AddEvent(cellRemoved);
        }

        var unavailable = ToEvent<ChannelUnavailable>(previous);
        unavailable.DeviceId = _snapshot.DeviceId;
        AddEvent(unavailable);
    }

    private void Process(SetChannelAvailable command)
    {
        var available = ToEvent<ChannelAvailable>(command);
        available.Path = command.Path;
        available.ChannelName = command.ChannelName;
        available.ChannelNumber = command.ChannelNumber;
        available.DeviceId = command.DeviceId;
        available.DeviceName = command.DeviceName;
        // ChannelAvailable comes first; the rest of the sequence chains from it.
        ICommunicationObject previous = AddEvent(available);
        // Board info is re-emitted only when some board info was hydrated before. Each field takes
        // the command's value, then the stored value, then an empty string. For example, a null
        // command BoardId with a stored "X" yields "X".
        if (_snapshot.BoardInfo != null)
        {
            var bit = ToEvent<BoardInfoChanged>(previous);
            bit.BoardId = command.BoardId ?? _snapshot.BoardInfo.BoardId ?? string.Empty;
            bit.BoardVersion = command.BoardVersion ?? _snapshot.BoardInfo.BoardVerison ?? string.Empty;
            bit.FirmwareDate = command.FirmwareDate ?? _snapshot.BoardInfo.FirmwareDate ?? string.Empty;
            bit.FirmwareVersion = command.FirmwareVersion ?? _snapshot.BoardInfo.FirmwareVersionNumber ?? string.Empty;
            bit.DeviceId = command.DeviceId;
            previous = AddEvent(bit);
        }

        // Type and capabilities are always re-emitted, whether or not they changed.
        var typeChanged = ToEvent<ChannelTypeChanged>(previous);
        typeChanged.Type = command.ChannelType;
        typeChanged.DeviceId = command.DeviceId;
        previous = AddEvent(typeChanged);
        var channelAvailable = ToEvent<CapabilitiesChanged>(previous);
        channelAvailable.ChannelCapabilities = command.ChannelCapabilities;
        channelAvailable.DeviceId = command.DeviceId;
        previous = AddEvent(channelAvailable);
        // When the snapshot already reports the channel as available, the sequence ends here.
        // Otherwise the stored cell is re-emitted with its existing CellId and tag, followed by
        // its stored assignment.
        if (_snapshot.IsAvailable)
            return;
        var cellInsert = ToEvent<CellInserted>(previous);
        cellInsert.CellId = _snapshot.Cell.CellId;
        cellInsert.CellTag = _snapshot.Cell.CellTag;
        cellInsert.DeviceId = _snapshot.DeviceId;
        cellInsert.DeviceName = _snapshot.DeviceName;
        cellInsert.ChannelName = _snapshot.Name;
        previous = AddEvent(cellInsert);
        var cellAssignment = ToEvent<AssignableCellSynced>(previous);
        cellAssignment.ExperimentId = _snapshot.CellAssignment.ExperimentId;
        cellAssignment.CellGroupId = _snapshot.CellAssignment.CellGroupId;
        cellAssignment.DeviceId = _snapshot.DeviceId;
        cellAssignment.ExperimentCellId = _snapshot.CellAssignment.ExperimentCellId;
        cellAssignment.AutoAssigned = _snapshot.CellAssignment.AutoAssigned;
        cellAssignment.IsAssignable = _snapshot.CellAssignment.IsAssignable;
        previous = AddEvent(cellAssignment);
        // The cell info event is re-emitted only when the stored cell info has HasPatButton set.
        if (!_snapshot.CellInfo.HasPatButton)
            return;
        var infoChanged = ToEvent<CellInfoChanged>(previous);
        infoChanged.CellTag = _snapshot.Cell.CellTag;
        infoChanged.EepromContent = _snapshot.CellInfo.EepromContent;
        infoChanged.CellId = _snapshot.Cell.CellId;
        infoChanged.DeviceId = _snapshot.DeviceId;
        infoChanged.DeviceName = _snapshot.DeviceName;
        infoChanged.ChannelName = _snapshot.Name;
        infoChanged.HasPatButton = _snapshot.CellInfo.HasPatButton;
        infoChanged.IsAssignable = _snapshot.CellInfo.IsAssignable;
        AddEvent(infoChanged);
    }


    private void Process(InsertCell command)
    {
        //if already set don't transmit changes
        if (!_snapshot.IsAvailable && _snapshot.Cell != null)
        {
            Logger.LogDebug("Channel {ChannelId} is already occupied with {CellTag}", Id, _snapshot?.Cell?.CellTag);
            ForceSuccessful = true;
            return;
        }

        // Runs only after the occupied check, so validation failures are not reported for an
        // already-occupied channel.
        if (!IsValid)
            return;
        var evt = ToEvent<CellInserted>(command);
        // Every accepted insert gets a new Guid, so re-inserting the same tag produces a different
        // CellId.
        evt.CellId = Guid.NewGuid();
        evt.CellTag = command.CellTag;
        evt.DeviceId = _snapshot.DeviceId;
        evt.DeviceName = _snapshot.DeviceName;
        evt.ChannelName = _snapshot.Name;
        AddEvent(evt);
    }

    private void Process(RemoveCell command)
    {
        // The failure is recorded first; the IsValid check below then stops the handler before any
        // event is built.
        if (_snapshot.IsAvailable)
            AddValidationFailure(new ValidationFailure("ChannelFree", "Channel is already free")
            {
                ErrorCode = "ChannelFree-1", Severity = FluentValidation.Severity.Error
            });

        if (!IsValid)
            return;
        var evt = ToEvent<CellRemoved>(command);
        evt.CellId = _snapshot.Cell.CellId;
        evt.DeviceId = _snapshot.DeviceId;
        AddEvent(evt);
    }


    private void Process(SyncCellAssignmentToChannel command)
    {
        // Copies all five assignment fields, which the hydrator stores as a new
        // CellAssignmentEntity.
        var evt = ToEvent<CellAssignmentToChannelSynced>(command);
        evt.CellGroupId = command.CellGroupId;
        evt.ExperimentCellId = command.ExperimentCellId;
        evt.ExperimentId = command.ExperimentId;
        evt.AutoAssigned = command.AutoAssigned;
        evt.IsAssignable = command.IsAssignable;
        AddEvent(evt);
    }

    private void Process(SyncCellExecutionToChannel command)
    {
        // Carries only the group, cell and experiment ids; the hydrator updates those in place.
        var evt = ToEvent<CellExecutionToChannelSynced>(command);
        evt.CellGroupId = command.CellGroupId;
        evt.ExperimentCellId = command.ExperimentCellId;
        evt.ExperimentId = command.ExperimentId;
        AddEvent(evt);
    }

    private void Process(FinishResetChannel command)
    {
        // The reset request and finish handlers act as a toggle on ResetRequested. A finish
        // without a pending request, or a repeated request, adds no event and just sets
        // ForceSuccessful.
        if (_snapshot.ResetRequested)
        {
            var evt = ToEvent<ResetFinished>(command);
            evt.DeviceId = _snapshot.DeviceId;
            AddEvent(evt);
        }
        else
        {
            ForceSuccessful = true;
        }
    }


    private void Process(RequestResetChannel command)
    {
        if (!_snapshot.ResetRequested)
        {
            var evt = ToEvent<ResetRequested>(command);
            evt.DeviceId = _snapshot.DeviceId;
            AddEvent(evt);
        }
        else
        {
            ForceSuccessful = true;
        }
    }

    private void Hydrate(ResetFinished @event)
    {
        _snapshot.ResetRequested = false;
    }

    private void Hydrate(ResetRequested @event)
    {
        _snapshot.ResetRequested = true;
    }

    private void Hydrate(CellAssignmentToChannelSynced @event)
    {
        // Replaces the whole assignment object with a new entity.
        _snapshot.CellAssignment = new CellAssignmentEntity
        {
            CellGroupId = @event.CellGroupId, ExperimentCellId = @event.ExperimentCellId,
            ExperimentId = @event.ExperimentId, AutoAssigned = @event.AutoAssigned, IsAssignable = @event.IsAssignable
        };
    }

    private void Hydrate(CellExecutionToChannelSynced @event)
    {
        // Mutates the existing assignment object, so AutoAssigned and IsAssignable keep the values
        // from the last CellAssignmentToChannelSynced.
        _snapshot.CellAssignment.CellGroupId = @event.CellGroupId;
        _snapshot.CellAssignment.ExperimentId = @event.ExperimentId;
        _snapshot.CellAssignment.ExperimentCellId = @event.ExperimentCellId;
    }

    private void Hydrate(ChannelUnavailable @event)
    {
        // ChannelUnavailable and ChannelAvailable only toggle IsDeleted; the other
        // ChannelAvailable fields are not stored here.
        _snapshot.IsDeleted = true;
    }

    private void Hydrate(ChannelAvailable @event)
    {
        _snapshot.IsDeleted = false;
    }

    private void Hydrate(ChannelCreated @event)
    {
        // Starts from a fresh snapshot, so any state hydrated before ChannelCreated is discarded.
        _snapshot = ResetSnapshot<ChannelSnapshot>();
        _snapshot.DeviceId = @event.DeviceId;
        _snapshot.Cell = null;
        _snapshot.DeviceName = @event.DeviceName;
        _snapshot.Name = @event.ChannelName;
        _snapshot.ChannelNumber = @event.ChannelNumber;
    }


    private void Hydrate(CellInserted @event)
    {
        // Replaces any previous cell with a new entity holding the event's id and tag.
        _snapshot.Cell = new CellEntity(@event.CellId, @event.CellTag);
    }

    private void Hydrate(CellRemoved @event)
    {
        _snapshot.Cell = null;
    }

    private void Hydrate(DeviceRenamed @event)
    {
        _snapshot.DeviceName = @event.DeviceName;
    }

    private void Hydrate(ChannelRenamed @event)
    {
        _snapshot.Name = @event.ChannelName;
    }

    private void Hydrate(CellInfoChanged @event)
    {
        // Updates the tag on the existing cell entity, then replaces the cell info with a new
        // entity.
        _snapshot.Cell.CellTag = @event.CellTag;
        _snapshot.CellInfo = new CellInfoEntity
        {
            HasPatButton = @event.HasPatButton,
            EepromContent = @event.EepromContent,
            IsAssignable = @event.IsAssignable
        };
    }

    private void Hydrate(BoardInfoChanged @event)
    {
        // Stores a new entity rather than mutating the old one; ChangeBoardInfo compares against
        // it.
        _snapshot.BoardInfo = new BoardInfoEntity
        {
            BoardId = @event.BoardId, BoardVerison = @event.BoardVersion, FirmwareDate = @event.FirmwareDate,
            FirmwareVersionNumber = @event.FirmwareVersion,
        };
    }

    private void Hydrate(ChannelTypeChanged @event)
    {
        _snapshot.Type = @event.Type;
    }

    private void Hydrate(CapabilitiesChanged @event)
    {
        // Stores the event's capability collection as it is; SynchronizeChannel later compares the
        // type names in this collection.
        _snapshot.Capabilities = @event.ChannelCapabilities;
    }
}
