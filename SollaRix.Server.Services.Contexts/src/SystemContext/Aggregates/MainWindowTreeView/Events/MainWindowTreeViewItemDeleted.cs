/*
 * Event recording a deleted item by ResponseId, together with the FindParentNode value copied from
 * the delete command.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Events
{
    public class MainWindowTreeViewItemDeleted : EventBase
    {
        public Guid ResponseId { get; set; }
        public FindParentNode FindParentNode { get; set; }

        public MainWindowTreeViewItemDeleted() { }
    }
}
