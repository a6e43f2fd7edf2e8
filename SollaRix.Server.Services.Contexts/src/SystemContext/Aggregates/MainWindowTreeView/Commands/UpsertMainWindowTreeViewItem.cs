/*
 * Command bound to MainWindowTreeViewAggregate that carries one tree item and a FindParentNode
 * value. Implementing IIMainWindowTreeViewItem lets the shared MainWindowTreeViewItem validator
 * component check it.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands
{
    [BelongsToAggregateAttribute(typeof(MainWindowTreeViewAggregate))]
    public class UpsertMainWindowTreeViewItem : CommandBase, IIMainWindowTreeViewItem
    {
        /// <summary>
        /// Validation rejects a null item, and it also rejects an item whose ResponseId or Name is
        /// empty.
        /// </summary>
        public IMainWindowTreeViewItem MainWindowTreeViewItem { get; set; }
        public FindParentNode FindParentNode { get; set; }

        public UpsertMainWindowTreeViewItem() { }
    }
}
