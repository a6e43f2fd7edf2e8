/*
 * Turns tree-view commands into events for an event-sourced aggregate, without checking any
 * current state first. An instance is built in one of two ways: from a
 * CreateMainWindowTreeViewInternal command, which adds a MainWindowTreeViewCreated event, or from
 * a stored event stream given to HydrateWith. The shared constructor creates the snapshot and
 * registers the upsert and delete processors. Each Process method copies its command's fields onto
 * a matching event and adds it.
 */
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Events;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate
{
    public class MainWindowTreeViewAggregate : AggregateBase
    {
        private MainWindowTreeViewSnapshot _snapshot;

        public MainWindowTreeViewAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
            : this(logger)
        {
            // The chained constructor has already created the snapshot and registered both
            // processors by the time the events are handed over.
            HydrateWith(events);
        }

        public MainWindowTreeViewAggregate(ILogger logger)
            : base(logger)
        {
            _snapshot = CreateSnapshot<MainWindowTreeViewSnapshot>();

            // The generic argument fixes the delegate type, and that type selects the matching
            // Process overload.
            RegisterProcessor<UpsertMainWindowTreeViewItem>(Process);
            RegisterProcessor<DeleteMainWindowTreeViewItem>(Process);
        }

        public MainWindowTreeViewAggregate(CreateMainWindowTreeViewInternal command, ILogger logger)
            : this(logger)
        {
            var internalEvent = ToEvent<MainWindowTreeViewCreated>(command);
            // The event holds the command's own list instance, not a copy.
            internalEvent.MainWindowTreeViewItems = command.MainWindowTreeViewItems;
            AddEvent(internalEvent);
        }

        private void Process(UpsertMainWindowTreeViewItem command)
        {
            var internalEvent = ToEvent<MainWindowTreeViewItemUpserted>(command);
            internalEvent.MainWindowTreeViewItem = command.MainWindowTreeViewItem;
            internalEvent.FindParentNode = command.FindParentNode;
            AddEvent(internalEvent);
        }

        private void Process(DeleteMainWindowTreeViewItem command)
        {
            var internalEvent = ToEvent<MainWindowTreeViewItemDeleted>(command);
            internalEvent.ResponseId= command.ResponseId;
            internalEvent.FindParentNode = command.FindParentNode;            
            AddEvent(internalEvent);
        }

        public override ISnapshot Snapshot
        {
            get => _snapshot;
            // Assigning any other ISnapshot type here throws InvalidCastException.
            protected set => _snapshot = (MainWindowTreeViewSnapshot)value;
        }
    }

    public class MainWindowTreeViewSnapshot : SnapshotBase
    {
        public override bool AllowSnapshots => true;
        /// <summary>
        /// Snapshots are allowed for this aggregate, with NumberOfEventsBeforeSnapshot set to 20.
        /// </summary>
        public override int NumberOfEventsBeforeSnapshot => 20;
    }
}
