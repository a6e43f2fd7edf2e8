/*
 * Composer states shown in the tree; Unknown is -1 and value 6 has no member.
 */
namespace SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems;

public enum ComposerTreeViewItemState
{
	Unknown = -1,
	Idle = 0,
	Running = 1,
	Finished = 2,
	Aborted = 3,
	Waiting = 4,
	PrepareForStart = 5,
	Stopped = 7,
}
