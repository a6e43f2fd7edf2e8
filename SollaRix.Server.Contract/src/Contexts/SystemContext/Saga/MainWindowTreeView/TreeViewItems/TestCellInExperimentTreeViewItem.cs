/*
 * Tree node for a test cell inside an experiment, carrying the experiment and cell ids, group
 * name, state with its colour and a script-aborted flag beside the common node data.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

public class TestCellInExperimentTreeViewItem : IMainWindowTreeViewItem
{
    /// <summary>
    /// Being a class, not a record, equality here is by reference and no with-expression copy
    /// exists.
    /// </summary>
    public Guid ResponseId { get; init; }
    public Guid ParentNodeId { get; set; }
    public Guid ExperimentId { get; set; }
    public Guid TestCellId { get; set; }
    public string Name { get; set; }
    public string CellGroupName { get; set; }
    public string ToolTip { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsExpanded { get; set; }
    public string StateColor { get; set; }
    public TestCellStateEnum State { get; set; }
    public bool ScriptAborted { get; set; }
    public string NavigationTransition { get; set; }
    public IList<INavigationData> NavigationParameters { get; set; } = new List<INavigationData>();
    public IList<IMainWindowTreeViewItem> SubItems { get; set; } = new List<IMainWindowTreeViewItem>();
}
