using RenneTra.Shared.Data;

namespace SollaRix.Server.PatTester.Controller.RenneTra.Messages;

/// <summary>
/// Base interface for all RenneTra message
/// </summary>
public interface IRenneTraMessage
{
    Guid DeviceId { get; }
    Guid ChannelId { get; }
    StreamItemId Id { get; }
    long TicksWhenStarted { get; }
    bool IsValid { get; }
    /// <summary>
    /// Set when IsValid is false, so consumers should check IsValid before reading the payload.
    /// </summary>
    Exception Exception { get; }
}
