/*
 * Adds a state, a state colour string and a creation time to the common tree node properties;
 * child nodes and navigation parameters start as empty lists.
 */
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public record ExperimentTreeViewItem : IMainWindowTreeViewItem
{
    /// <summary>
    /// Init-only, so the response id is fixed once the record is built, unlike ParentNodeId, which
    /// can be reassigned.
    /// </summary>
    public Guid ResponseId { get; init; }

    public Guid ParentNodeId { get; set; }
    
    public string Name { get; set; }

    public string ToolTip { get; set; }
    
    public bool IsEnabled { get; set; }
    
    public bool IsExpanded { get; set; }
    
    public string StateColor { get; set; }
    
    public ExperimentTreeViewItemState State { get; set; }
    
    public DateTimeOffset Created { get; set; }
    
    public string NavigationTransition { get; set; }
    
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();

    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
