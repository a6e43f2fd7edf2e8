/*
 * Notification asking clients to delete a main window tree view item; it carries a ResponseId and
 * a FindParentNode value, both set only at initialization.
 */
using MediatR;
using MessagePack;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView;

namespace SollaRix.Server.Contract.Notification.SignalR.MainWindowTreeView;

public class DeleteMainWindowTreeViewItemMessage : IConcurrentSignalRMessage
{
    public Guid ResponseId { get; init; }
    public FindParentNode FindParentNode { get; init; } = null!;
}
