/*
 * Event carrying the upserted tree item and its FindParentNode value. The aggregate copies both
 * from UpsertMainWindowTreeViewItem.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Events
{
    public class MainWindowTreeViewItemUpserted : EventBase
    {
        /// <summary>
        /// Holds the same item instance that the command carried.
        /// </summary>
        public IMainWindowTreeViewItem MainWindowTreeViewItem { get; set; }
        public FindParentNode FindParentNode { get; set; }

        public MainWindowTreeViewItemUpserted() { }
    }
}
