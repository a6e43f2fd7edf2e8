/*
 * Command bound to MainWindowTreeViewAggregate that names one tree item by ResponseId, along with
 * a FindParentNode value. Both properties can be set only in an object initializer.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands
{
    [BelongsToAggregateAttribute(typeof(MainWindowTreeViewAggregate))]
    public class DeleteMainWindowTreeViewItem : CommandBase
    {
        public Guid ResponseId { get; init; }
        public FindParentNode FindParentNode { get; init; }

        public DeleteMainWindowTreeViewItem() { }
    }
}
