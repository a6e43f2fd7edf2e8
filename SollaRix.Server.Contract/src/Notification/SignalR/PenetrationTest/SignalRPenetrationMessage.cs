/*
 * Minimal notification record whose only payload is a message number.
 */
namespace SollaRix.Server.Contract.Notification.SignalR.PenetrationTest;

public record SignalRPenetrationMessage : IConcurrentSignalRMessage
{
    public int MessageNumber { get; init; }
}
