/*
 * Defines the tree read model and the catch-up builder that keeps it in step with the tree
 * aggregate's events. The constructor registers the stored position and projection settings, then
 * subscribes to three events. Creation writes a new model holding the event's items. Upsert and
 * delete load the model by aggregate id, find the parent node by its id and its parent's id,
 * change that node's SubItems, save the whole model, and then notify clients. The other handlers
 * use Single, so the creation event must be handled first.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Events;
using SollaRix.Server.Contract.Notification.SignalR.MainWindowTreeView;
using System.Linq;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate;
using SollaRix.Server.Contract.Notification.SignalR;
using Microsoft.Extensions.Logging;
using SollaRix.Server.Contract;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.MainWindowTreeView
{
    public class MainWindowTreeView : ResponseBase
    {
        public MainWindowTreeView(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {

        }

        /// <summary>
        /// Starts as an empty list, so a model built only through its constructor has an empty,
        /// non-null tree.
        /// </summary>
        public IList<IMainWindowTreeViewItem> MainWindowTreeViewItems { get; set; } = new List<IMainWindowTreeViewItem>();
    }

    public class MainWindowTreeViewReadModelBuilder : CatchupReadModelBuilderBase
    {
        private readonly INotification _context;
        private readonly IReadModelReader<MainWindowTreeView> _reader;
        private readonly IReadModelWriter<MainWindowTreeView> _writer;

        public MainWindowTreeViewReadModelBuilder(ICatchupSubscriptionHandler subscription,
            ILogger<MainWindowTreeViewReadModelBuilder> logger,
            INotification context,
            IReadModelReader<MainWindowTreeView> reader,
            IReadModelWriter<MainWindowTreeView> writer, 
            IAggregatePositionRepository<MainWindowTreeViewReadModelBuilder> position, MediatR.IMediator mediator) : base(subscription, logger, mediator)
        {
            _context = context;
            _reader = reader;
            _writer = writer;

            // Passes the position repository, along with settings naming the tree aggregate type
            // and this builder type, to the base class.
            Register<MainWindowTreeViewReadModelBuilder>(position, new ProjectionSettings(typeof(MainWindowTreeViewAggregate), typeof(MainWindowTreeViewReadModelBuilder)));

            // Each event type is routed to the HandleAsync overload that takes it.
            subscription.RegisterEventHandler<MainWindowTreeViewCreated>(HandleAsync);
            subscription.RegisterEventHandler<MainWindowTreeViewItemUpserted>(HandleAsync);
            subscription.RegisterEventHandler<MainWindowTreeViewItemDeleted>(HandleAsync);
        }

        private async Task HandleAsync(MainWindowTreeViewItemDeleted @event)
        {
            // Single throws if no stored model, or more than one, has the event's aggregate id.
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            // The parent is matched on both its own id and its parent's id, so the same id
            // appearing under two parents can be told apart.
            FindTreeViewItem(
                item => item.ResponseId == @event.FindParentNode.ResponseId && item.ParentNodeId == @event.FindParentNode.ParentNodeId,
                readModel.MainWindowTreeViewItems).SubItems.RemoveWhere(item => item.ResponseId == @event.ResponseId);

            // The model is saved before the message is sent, so the stored tree already lacks the
            // item when clients hear of it.
            await _writer.UpsertAsync(readModel).ConfigureAwait(false);
            await _context.NotifyAsync(new DeleteMainWindowTreeViewItemMessage { ResponseId = @event.ResponseId, FindParentNode = @event.FindParentNode }).ConfigureAwait(false);
        }

        private async Task HandleAsync(MainWindowTreeViewItemUpserted @event)
        {
            var readModel = _reader.Get().Single(item => item.ResponseId == @event.AggregateId);

            var tvItem = @event.MainWindowTreeViewItem;

            var item = FindTreeViewItem(
                item => item.ResponseId == @event.FindParentNode.ResponseId && item.ParentNodeId == @event.FindParentNode.ParentNodeId,
                readModel.MainWindowTreeViewItems);

            // SingleOrDefault throws if the parent already holds two children with this id.
            var existing = item.SubItems.SingleOrDefault(item => item.ResponseId == tvItem.ResponseId);

            if (existing is not null)
            {
                // The replacement takes over the old node's SubItems, so re-upserting a node keeps
                // its existing subtree instead of the children carried in the event.
                var subItems = existing.SubItems;

                tvItem.SubItems = subItems;
                // Removing and re-adding moves the node to the end of the list.
                // GetMainWindowTreeView re-sorts the tree each time it answers.
                item.SubItems.Remove(existing);
                item.SubItems.Add(tvItem);
            }
            else
            {
                // A new child is appended as sent, including whatever SubItems the event carries.
                item.SubItems.Add(tvItem);
            }

            await _writer.UpsertAsync(readModel).ConfigureAwait(false);
            await _context.NotifyAsync(new UpsertMainWindowTreeViewItemMessage { MainWindowTreeViewItem = tvItem, FindParentNode = @event.FindParentNode }).ConfigureAwait(false);
        }

        private Task HandleAsync(MainWindowTreeViewCreated @event)
        {
            // The model is keyed by the aggregate id, which the upsert and delete handlers look it
            // up by. The version starts at 0, and no client notification is sent for creation.
            MainWindowTreeView readModel = new MainWindowTreeView(@event.AggregateId, 0) { MainWindowTreeViewItems = @event.MainWindowTreeViewItems };

            return _writer.UpsertAsync(readModel);
        }

        /// <summary>
        /// Searches depth first, testing each item before its children, and returns null when no
        /// node matches. A match found below an item travels back through currentItem.
        /// </summary>
        private IMainWindowTreeViewItem FindTreeViewItem(Predicate<IMainWindowTreeViewItem> predicate, IEnumerable<IMainWindowTreeViewItem> tvItems, IMainWindowTreeViewItem currentItem = null)
        {
            // Once a deeper call has found a match, each later recursive call returns it at once
            // without searching its own subtree.
            if (currentItem is not null)
            {
                return currentItem;
            }

            foreach (var item in tvItems)
            {
                if (predicate(item))
                {
                    return item;
                }

                currentItem = FindTreeViewItem(predicate, item.SubItems, currentItem);
            }

            return currentItem;
        }
    }
}
