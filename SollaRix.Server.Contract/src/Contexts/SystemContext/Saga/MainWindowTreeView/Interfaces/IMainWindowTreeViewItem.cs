/*
 * Contract for nodes in the main window tree, serialized by MessagePack as a union. The integer
 * key written with each item selects which of the eight listed concrete types is built when
 * reading, so a key must not be reassigned to another type. Items nest through SubItems and carry
 * a navigation transition with its parameters.
 */
using MessagePack;

namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

/// <summary>
/// Keys 0 to 7 are wire identifiers; a new item type needs its own unused key.
/// </summary>
[Union(0, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.MainWindowTreeViewItem))]
[Union(1, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.ExperimentTreeViewItem))]
[Union(2, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.CellGroupTreeViewItem))]
[Union(3, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.TestCellTreeViewItem))]
[Union(4, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.DeviceTreeViewItem))]
[Union(5, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.ComposerTreeViewItem))]
[Union(6, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.TestCellInExperimentTreeViewItem))]
[Union(7, typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.ComposerInExperimentTreeViewItem))]
public interface IMainWindowTreeViewItem
{
	/// <summary>
	/// ResponseId is init-only, so it is set once when the item is created.
	/// </summary>
	Guid ResponseId { get; init; }
	Guid ParentNodeId { get; set; }
	string Name { get; set; } 
	string ToolTip { get; set; } 
	bool IsEnabled { get; set; }
	bool IsExpanded { get; set; }
	String NavigationTransition { get; set; }
	IList < INavigationData > NavigationParameters { get; set; }
	IList<IMainWindowTreeViewItem> SubItems { get; set; }
}
