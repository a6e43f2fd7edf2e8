/*
 * Stages of a cell group in the tree, from waiting for cells through running to finished.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public enum CellGroupTreeViewItemState
{
	WaitingForCells,
	WaitingForComposition,
	WaitingForScript,
	WaitingForAssembly,
	WaitingForAssignment,
	ReadyToStart,
	Running,
    Finished
}
