/*
 * Record for a connection event that carries a settable StartId Guid.
 */
using SollaRix.Server.Domain.Controller.Contract;

namespace SollaRix.Server.Domain.Controller.AdditionalControllerEvents;

public record ConnectedEvent : IConnectionEvents
{
    public System.Guid StartId { get; set; }
}
