/*
 * Command bound to MainWindowTreeViewAggregate, with true as the attribute's second argument. It
 * carries the initial tree items that the aggregate places on its created event.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Aggregate;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Commands
{
    [BelongsToAggregateAttribute(typeof(MainWindowTreeViewAggregate), true)]
    public class CreateMainWindowTreeViewInternal : CommandBase
    {
        /// <summary>
        /// Starts as an empty list, so it is null only if an initializer sets it to null.
        /// </summary>
        public IList<IMainWindowTreeViewItem> MainWindowTreeViewItems { get; init; } = new List<IMainWindowTreeViewItem>();

        public CreateMainWindowTreeViewInternal() { }
    }
}
