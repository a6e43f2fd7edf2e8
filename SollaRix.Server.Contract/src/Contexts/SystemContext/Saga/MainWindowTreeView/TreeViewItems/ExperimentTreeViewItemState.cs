/*
 * Experiment stages in the tree: in definition, ready, running, stopped.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public enum ExperimentTreeViewItemState
{
	InDefinition,
	ReadyToStart,
	Running,
	Stopped
}
