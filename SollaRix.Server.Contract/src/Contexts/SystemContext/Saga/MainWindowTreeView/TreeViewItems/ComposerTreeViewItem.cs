/*
 * Describes one node of the main-window tree as a record: its ids, label, tooltip and display
 * flags, a navigation target with its parameters, and child nodes of any tree item type.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public record ComposerTreeViewItem : IMainWindowTreeViewItem
{
    /// <summary>
    /// Can only be set when the record is created; every other property can change afterwards.
    /// </summary>
    public Guid ResponseId { get; init;  }
    
    public Guid ParentNodeId { get; set; }
    
    public string Name { get; set; }

    public string ToolTip { get; set; }
    
    public bool IsEnabled { get; set; }
    
    public bool IsExpanded { get; set; }
    
    public string NavigationTransition { get; set; }
    
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();

    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
