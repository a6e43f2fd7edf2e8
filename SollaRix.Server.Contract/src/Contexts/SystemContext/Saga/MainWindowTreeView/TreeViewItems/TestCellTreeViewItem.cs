/*
 * Tree node for a test cell showing its state and state colour with the common node data, but no
 * position in list.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

public record TestCellTreeViewItem : IMainWindowTreeViewItem
{
    private readonly Guid responseId;

    public TestCellTreeViewItem() { }

    /// <summary>
    /// Invoked by with-expressions; every property and the responseId field are carried over, the
    /// lists by reference, so the copy and its source share NavigationParameters and SubItems.
    /// </summary>
    protected TestCellTreeViewItem(TestCellTreeViewItem original)
    {
        responseId = original.responseId;
        ParentNodeId = original.ParentNodeId;
        Name = original.Name;
        ToolTip = original.ToolTip;
        IsEnabled = original.IsEnabled;
        IsExpanded = original.IsExpanded;
        StateColor = original.StateColor;
        State = original.State;
        NavigationTransition = original.NavigationTransition;
        NavigationParameters = original.NavigationParameters;
        SubItems = original.SubItems;
    }

    /// <summary>
    /// Backed by responseId so the copy constructor can copy it directly; settable only while
    /// initializing.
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

    public string StateColor { get; set; }

    public TestCellStateEnum State { get; set; }

    public string NavigationTransition { get; set; }
    /// <summary>
    /// Each new instance gets fresh empty lists; only copies made through the copy constructor
    /// share them.
    /// </summary>
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();
    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
