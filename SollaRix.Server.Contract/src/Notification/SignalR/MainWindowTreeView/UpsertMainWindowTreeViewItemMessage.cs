/*
 * Notification to insert or update a main window tree view item; it carries the item itself and
 * the FindParentNode value sent with it.
 */
using MediatR;
using MessagePack;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;

namespace SollaRix.Server.Contract.Notification.SignalR.MainWindowTreeView;

public class UpsertMainWindowTreeViewItemMessage : IConcurrentSignalRMessage
{
    /// <summary>
    /// Both properties default to null! only to silence nullable warnings, so senders must set
    /// them.
    /// </summary>
    public IMainWindowTreeViewItem MainWindowTreeViewItem { get; init; } = null!;
    public FindParentNode FindParentNode { get; init; } = null!;
}
