/*
 * Positional record for a connection event whose only member is a constructor-supplied Exception.
 */
using SollaRix.Server.Domain.Controller.Contract;

namespace SollaRix.Server.Domain.Controller.AdditionalControllerEvents;

/// <summary>
/// Record equality compares the Exception by reference, so only records sharing one instance match.
/// </summary>
public record DisconnectedEvent(System.Exception Exception) : IConnectionEvents
{
}
