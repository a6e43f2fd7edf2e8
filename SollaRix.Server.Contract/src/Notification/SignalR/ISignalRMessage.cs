/*
 * A message made of a type name and a string payload, both settable only at initialization.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public interface ISignalRMessage
{
    string MessageTypeName { get; init; }
    string Data { get; init; }
}
