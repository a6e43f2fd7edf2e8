/*
 * Holds a tree node's data in the same shape as the other tree item records, so it can nest among
 * them through SubItems.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public record DeviceTreeViewItem : IMainWindowTreeViewItem
{
    public Guid ResponseId { get; init; }
    
    public Guid ParentNodeId { get; set; }
    
    public string Name { get; set; }

    public string ToolTip { get; set; }
    
    public bool IsEnabled { get; set; }
    
    public bool IsExpanded { get; set; }
    
    public string NavigationTransition { get; set; }
    
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();

    /// <summary>
    /// Starts as an empty list rather than null; record equality compares this list by reference,
    /// not by its items.
    /// </summary>
    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
