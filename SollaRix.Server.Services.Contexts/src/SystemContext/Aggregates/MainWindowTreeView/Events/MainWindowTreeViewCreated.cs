/*
 * Event recording the initial tree items. The aggregate fills this list with the creating
 * command's own list instance.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.MainWindowTreeView.Events
{
    public class MainWindowTreeViewCreated : EventBase
    {
        public IList<IMainWindowTreeViewItem> MainWindowTreeViewItems { get; set; }

        public MainWindowTreeViewCreated() { }
    }
}
