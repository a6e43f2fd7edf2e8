/*
 * Keeps a store of CellGroup records in step with events from the experiment definition and
 * experiment execution aggregates, and sends change messages through INotification. The
 * constructor registers position tracking with settings covering both aggregate types, installs a
 * fallback for events the subscription reports as not processed, then binds each event type to its
 * HandleAsync overload. Most handlers read every group of the event's experiment and stamp each
 * with the event's version number. They change only the group whose ResponseId equals the event's
 * CellGroupId, then upsert them all, so every group of an experiment carries its latest version.
 * The cell-count handlers send their message before the write, while the state handlers write
 * first and notify afterwards.
 */
using MediatR;
using CellGroupCreated = SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup.CellGroupCreated;
using INotification = SollaRix.Server.Contract.Notification.SignalR.INotification;

using Microsoft.Extensions.Logging;

using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions.Events;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsGroups;

public class CellGroupReadModelBuilder : CatchupReadModelBuilderBase
{
    /// <summary>
    /// Receives every outgoing message: cell added, state changed, processing finished, deleted and
    /// number of cells changed.
    /// </summary>
    private readonly INotification _context;
    /// <summary>
    /// Get() is filtered with LINQ. Most handlers select by ExperimentId, and only the
    /// execution-state handler selects by ResponseId.
    /// </summary>
    private readonly IReadModelReader<CellGroup> _reader;
    /// <summary>
    /// Whole CellGroup records are written back with UpsertAsync, or removed with DeleteAsync when
    /// a group is deleted.
    /// </summary>
    private readonly IReadModelWriter<CellGroup> _writer;

    public CellGroupReadModelBuilder(
        ILogger<CellGroupReadModelBuilder> logger,
        IReadModelReader<CellGroup> reader,
        IReadModelWriter<CellGroup> writer,
        ICatchupSubscriptionHandler subscription,
        IAggregatePositionRepository<CellGroupReadModelBuilder> position,
        INotification context,
        IMediator mediator)
        : base(subscription, logger, mediator)
    {
        _reader = reader;
        _writer = writer;
        _context = context;

        // Both aggregate types are listed so that events from definitions and from executions
        // reach this builder. The builder's own type is given as the read model type.
        var settings = new ProjectionSettings(
            aggregateTypes: new List<Type>
            {
                typeof(ExperimentDefinitionAggregate), typeof(ExperimentExecutionAggregate),
            },
            readModelType: typeof(CellGroupReadModelBuilder));

        // Hands the position repository, typed to this builder, and the settings to the base class
        // before any callback or handler is attached.
        Register(position, settings);

        // Events that reach this callback bypass the typed handlers below, so they are only
        // version-stamped and never change group content.
        subscription.NotProcessedCallback = NotProcessedCallbackAsync;

        //Subscription Handler

        subscription.RegisterEventHandler<CellGroupCreated>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDeleted>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupDescriptionChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupNumberOfCellsAdded>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupNumberOfCellsRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupRenamed>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupTemperatureChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupStateChanged>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCellProcessingFinished>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellToCellGroupAdded>(HandleAsync);
        subscription.RegisterEventHandler<ExperimentTestCellFromCellGroupRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellAssigned>(HandleAsync);
        subscription.RegisterEventHandler<CellAssignmentRemoved>(HandleAsync);
        subscription.RegisterEventHandler<CellGroupCapabilitiesChanged>(HandleAsync);
        subscription.RegisterEventHandler<StateChangedCellGroupExecution>(HandleAsync);
    }

    /// <summary>
    /// Applies only to events whose Identification.TypeName is exactly
    /// "ExperimentDefinitionAggregate", compared case-sensitively. It copies the event's version
    /// onto every group of that experiment and changes nothing else. The cast throws
    /// InvalidCastException for an event that does not implement ICommunicationObject.
    /// </summary>
    private async Task NotProcessedCallbackAsync(IAggregateEvent @event)
    {
        if (@event.Identification.TypeName == "ExperimentDefinitionAggregate")
        {
            var results = _reader
                .Get()
                .Where(item => item.ExperimentId == @event.AggregateId);

            foreach (var newRecord in results)
            {
                newRecord.VersionNumber = ((ICommunicationObject)@event).VersionNumber;

                await _writer
                    .UpsertAsync(newRecord)
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Adds one cell to the assembly count of the matching group; for example, 3 becomes 4. The
    /// number-of-cells message is sent before that group is upserted. CellGroupCellAddedMessage
    /// goes out once after the loop, even when no group matched the CellGroupId.
    /// </summary>
    private async Task HandleAsync(ExperimentTestCellToCellGroupAdded @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach(var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            // Groups that do not match still pass through to the upsert below, because their
            // version number was already changed.
            if (cellGroup.ResponseId == @event.CellGroupId)
            { 
                cellGroup.GroupCellCounter.NumberOfCellsInAssembly += 1;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }

        var message = new CellGroupCellAddedMessage
        {
            ExperimentId         = @event.AggregateId,
            CellGroupId          = @event.CellGroupId,
            ExperimentCellId     = @event.ExperimentCellId,
            ExperimentVersionNumber = @event.VersionNumber
        };

        await _context
            .NotifyAsync(message)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Mirrors the add handler but subtracts one from the assembly count. The counter is not
    /// clamped, so removing from 0 gives -1. No separate cell-removed message is sent, only the
    /// number-of-cells message for the matching group.
    /// </summary>
    private async Task HandleAsync(ExperimentTestCellFromCellGroupRemoved @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.GroupCellCounter.NumberOfCellsInAssembly -= 1;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Raises the assignment count of the matching group by one, for example from 0 to 1. The
    /// message is built from the in-memory record, so it carries the new count and version before
    /// the upsert runs.
    /// </summary>
    private async Task HandleAsync(CellAssigned @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.GroupCellCounter.NumberOfCellsInAssignment += 1;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Lowers the assignment count of the matching group by one, with no floor. The message is
    /// again sent before the write.
    /// </summary>
    private async Task HandleAsync(CellAssignmentRemoved @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.GroupCellCounter.NumberOfCellsInAssignment -= 1;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Replaces both temperature values of the matching group together from the event. No message
    /// is sent for temperature changes.
    /// </summary>
    private async Task HandleAsync(CellGroupTemperatureChanged @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var newRecord in results)
        {
            newRecord.VersionNumber = @event.VersionNumber;

            if (newRecord.ResponseId == @event.CellGroupId)
            {
                newRecord.Temperature.ControlTemperature = @event.ControlTemperature;
                newRecord.Temperature.NominalTemperature = @event.NominalTemperature;
            }

            await _writer
                .UpsertAsync(newRecord)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// For the matching group, copies the five completion flags and derives StateEnum through
    /// GetCellGroupStateEnum. Every group is upserted, and then only the matching group produces a
    /// CellGroupStateChangedMessage.
    /// </summary>
    private async Task HandleAsync(CellGroupStateChanged @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                GetCellGroupStateEnum(cellGroup, @event);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);

            // Checked a second time so that the message goes out only after the upsert of the
            // matching group has completed. The StateEnum it carries is the one just stored.
            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                var message = new CellGroupStateChangedMessage
                              {
                                  ExperimentId          = @event.AggregateId,
                                  CellGroupId           = @event.CellGroupId,
                                  VersionNumber         = @event.VersionNumber,
                                  StateEnum             = cellGroup.StateEnum,
                                  IsDescriptionComplete = @event.IsDescriptionComplete,
                                  IsCompositionComplete = @event.IsCompositionComplete,
                                  IsScriptComplete      = @event.IsScriptComplete,
                                  IsAssemblyComplete    = @event.IsAssemblyComplete,
                                  IsAssignmentComplete  = @event.IsAssignmentComplete
                              };

                await _context
                    .NotifyAsync(message)
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Looks the group up by ResponseId across all experiments, not by ExperimentId.
    /// SingleOrDefault throws InvalidOperationException if two records share that id. The record's
    /// VersionNumber is left unchanged, so the message carries the stored version rather than the
    /// event's.
    /// </summary>
    private async Task HandleAsync(StateChangedCellGroupExecution @event)
    {
        var cellGroup = _reader
            .Get()
            .SingleOrDefault(item => item.ResponseId == @event.CellGroupId);

        if (cellGroup is null)
        {
            // An unknown CellGroupId ends the handler with no write and no message.
            return;
        }

        // Starting is reported as Running. Any other execution state leaves StateEnum as it was,
        // but the record is still written and a notice is still sent.
        switch (@event.State)
        {
            case ExperimentExecutionSimpleState.Started:
            case ExperimentExecutionSimpleState.Starting:
            {
                cellGroup.StateEnum = CellGroupStateEnum.Running;
            }
            break;

            // Stopped maps to Finished. Together with the case above, only three execution states
            // change StateEnum.
            case ExperimentExecutionSimpleState.Stopped:
            {
                cellGroup.StateEnum = CellGroupStateEnum.Finished;
            }
            break;
        }

        await _writer
            .UpsertAsync(cellGroup)
            .ConfigureAwait(false);

        // The completion flags come from the stored record, where the last CellGroupStateChanged
        // set them through GetCellGroupStateEnum.
        var message = new CellGroupStateChangedMessage
                      {
                          ExperimentId          = @event.AggregateId,
                          CellGroupId           = @event.CellGroupId,
                          VersionNumber         = cellGroup.VersionNumber,
                          StateEnum             = cellGroup.StateEnum,
                          IsDescriptionComplete = cellGroup.IsDescriptionComplete,
                          IsCompositionComplete = cellGroup.IsCompositionComplete,
                          IsScriptComplete      = cellGroup.IsScriptComplete,
                          IsAssemblyComplete    = cellGroup.IsAssemblyComplete,
                          IsAssignmentComplete  = cellGroup.IsAssignmentComplete
                      };

        await _context
            .NotifyAsync(message)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Changes no group field other than the version number. The processing-finished message is
    /// sent once after the loop whether or not any group of the experiment exists.
    /// </summary>
    private async Task HandleAsync(CellGroupCellProcessingFinished @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }

        var message = new CellGroupCellProcessingFinishedMessage
                      {
                          ExperimentId            = @event.AggregateId,
                          CellGroupId             = @event.CellGroupId,
                          ExperimentVersionNumber = @event.VersionNumber
                      };

        await _context
            .NotifyAsync(message)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Sets the new name only on the matching group and sends no message.
    /// </summary>
    private async Task HandleAsync(CellGroupRenamed @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.Name = @event.Name;
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Subtracts the event's count and mirrors the result into NumberOfCellsInDefinition. For
    /// example, 10 cells minus 4 leaves 6 in both fields. The message reports NumberOfCells, which
    /// now equals the definition counter.
    /// </summary>
    private async Task HandleAsync(CellGroupNumberOfCellsRemoved @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                // No lower bound is applied, so removing more cells than the group holds gives a
                // negative count.
                cellGroup.NumberOfCells -= @event.NumberOfCells;
                cellGroup.GroupCellCounter.NumberOfCellsInDefinition = cellGroup.NumberOfCells;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Adds the event's count and copies the total into NumberOfCellsInDefinition. For example, 6
    /// plus 4 gives 10 in both fields, followed by a number-of-cells message.
    /// </summary>
    private async Task HandleAsync(CellGroupNumberOfCellsAdded @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                //Add Cells
                cellGroup.NumberOfCells += @event.NumberOfCells;
                cellGroup.GroupCellCounter.NumberOfCellsInDefinition = cellGroup.NumberOfCells;
                await NotifyNumberOfCellsChangedAsync(cellGroup).ConfigureAwait(false);
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Replaces the description of the matching group without sending a message.
    /// </summary>
    private async Task HandleAsync(CellGroupDescriptionChanged @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.Description = @event.Description;
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Deletes the matching record, which is not version-stamped first, and stamps and upserts
    /// every other group of the experiment. CellGroupDeletedMessage is sent after the loop even
    /// when no record matched.
    /// </summary>
    private async Task HandleAsync(CellGroupDeleted @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            if(cellGroup.ResponseId == @event.CellGroupId)
            {
                await _writer
                    .DeleteAsync(cellGroup)
                    .ConfigureAwait(false);
            }
            else
            {
                cellGroup.VersionNumber = @event.VersionNumber;
                await _writer
                    .UpsertAsync(cellGroup)
                    .ConfigureAwait(false);
            }

        }

        var message = new CellGroupDeletedMessage
                      {
                          AggregateId   = @event.AggregateId, 
                          VersionNumber = @event.VersionNumber, 
                          CellGroupId   = @event.CellGroupId
                      };

        await _context
            .NotifyAsync(message)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Replaces the matching group's capability collection with the event's collection as a whole
    /// rather than merging entries.
    /// </summary>
    private async Task HandleAsync(CellGroupCapabilitiesChanged @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var cellGroup in results)
        {
            cellGroup.VersionNumber = @event.VersionNumber;

            if (cellGroup.ResponseId == @event.CellGroupId)
            {
                cellGroup.TestCellCapabilities = @event.TestCellCapabilities;
            }

            await _writer
                .UpsertAsync(cellGroup)
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Stamps the experiment's existing groups first, then writes the new group with the event's
    /// version. The new record is written after the loop, so it is not among the records being
    /// stamped. No message is sent for creation.
    /// </summary>
    private async Task HandleAsync(CellGroupCreated @event)
    {
        var results = _reader
            .Get()
            .Where(item => item.ExperimentId == @event.AggregateId);

        foreach (var newRecord in results)
        {
            newRecord.VersionNumber = @event.VersionNumber;

            await _writer
                .UpsertAsync(newRecord)
                .ConfigureAwait(false);
        }

        // Starts the group as "No Name" with an empty description, nominal temperature 0 and
        // control off. It has zero cells, InDefinition state, all three counters at zero and no
        // capabilities. The later Added, Assigned and assembly events count up from these zeros.
        var cellGroup = new CellGroup(@event.CellGroupId,
                                      @event.VersionNumber,
                                      @event.AggregateId,
                                      "No Name",
                                      string.Empty,
                                      new CellsGroupTemperature
                                      {
                                          NominalTemperature = 0,
                                          ControlTemperature = false
                                      },
                                      0,
                                      CellGroupStateEnum.InDefinition,
                                      new CellGroupCellCounter
                                      { 
                                          NumberOfCellsInAssignment = 0,
                                          NumberOfCellsInAssembly   = 0,
                                          NumberOfCellsInDefinition = 0
                                      },
                                      new List<ITestCellCapability>()
                                     );
        await _writer
            .UpsertAsync(cellGroup)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Reads the counts from the record in memory, so callers mutate the record first. The task
    /// from NotifyAsync is returned without awaiting, and each caller awaits it. NumberOfCells
    /// stands in for the definition count, which the add and remove handlers keep equal to it.
    /// </summary>
    private Task NotifyNumberOfCellsChangedAsync(CellGroup cellGroup)
    {
        var message = new CellGroupNumberOfCellsChangedMessage
                      {
                          CellGroupId              = cellGroup.ResponseId,
                          ExperimentId             = cellGroup.ExperimentId,
                          VersionNumber            = cellGroup.VersionNumber,
                          NumberOfCells            = cellGroup.NumberOfCells,
                          NumberOfCellsInAssembly  = cellGroup.GroupCellCounter.NumberOfCellsInAssembly,
                          NumberOfCellsInAssignment = cellGroup.GroupCellCounter.NumberOfCellsInAssignment
                      };

        return _context.NotifyAsync(message);
    }

    /// <summary>
    /// The five flags are copied before IsDefinitionComplete is read, so the check sees this
    /// event's values. A group that was ReadyToStart goes back to InDefinition once the check is false.
    /// </summary>
    private void GetCellGroupStateEnum(CellGroup cellGroup, CellGroupStateChanged @event)
    {
        cellGroup.IsAssemblyComplete    = @event.IsAssemblyComplete;
        cellGroup.IsAssignmentComplete  = @event.IsAssignmentComplete;
        cellGroup.IsCompositionComplete = @event.IsCompositionComplete;
        cellGroup.IsDescriptionComplete = @event.IsDescriptionComplete;
        cellGroup.IsScriptComplete      = @event.IsScriptComplete;

        if (cellGroup.IsDefinitionComplete)
        {
            cellGroup.StateEnum = CellGroupStateEnum.ReadyToStart;
        }
        else
        {
            cellGroup.StateEnum = CellGroupStateEnum.InDefinition;
        }
    }
}
