/*
 * Unlike the other messages here this is a class, so its properties stay settable and equality is
 * by reference.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.Composer;
public class CopyComposerFinishedMessage : IConcurrentSignalRMessage
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid ComposerId { get; set; }
}
