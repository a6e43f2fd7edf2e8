/*
 * Describes one node of the main window tree: label, tooltip, enabled and expanded flags, order
 * among siblings, a navigation transition with its parameters, and child nodes.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

public record MainWindowTreeViewItem : IMainWindowTreeViewItem
{
    private readonly Guid responseId;

    public MainWindowTreeViewItem() { }

    /// <summary>
    /// Record copy constructor used by with-expressions; the two lists are copied by reference, so
    /// a copy and its source share NavigationParameters and SubItems, and adding to either shows in
    /// both.
    /// </summary>
    protected MainWindowTreeViewItem(MainWindowTreeViewItem original)
    {
        responseId = original.responseId;
        ParentNodeId = original.ParentNodeId;
        Name = original.Name;
        ToolTip = original.ToolTip;
        IsEnabled = original.IsEnabled;
        IsExpanded = original.IsExpanded;
        PositionInList = original.PositionInList;
        NavigationTransition = original.NavigationTransition;
        NavigationParameters = original.NavigationParameters;
        SubItems = original.SubItems;
    }

    /// <summary>
    /// Init-only over an explicit field, so it can be set only in an object initializer or a
    /// with-expression.
    /// </summary>
    public Guid ResponseId
    {
        get => responseId;

        init => responseId = value;
    }

    public Guid ParentNodeId { get; set; }

    public string Name { get; set; }

    public string ToolTip { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsExpanded { get; set; }

    public int PositionInList { get; set; }

    public string NavigationTransition { get; set; }
    /// <summary>
    /// Each instance starts with its own empty list, so callers can add without a null check.
    /// </summary>
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();
    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
