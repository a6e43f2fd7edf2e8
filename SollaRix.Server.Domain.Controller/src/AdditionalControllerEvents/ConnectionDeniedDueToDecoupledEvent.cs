/*
 * Record for a connection event that carries no data, typed as IConnectionEvents.
 */
using SollaRix.Server.Domain.Controller.Contract;

namespace SollaRix.Server.Domain.Controller.AdditionalControllerEvents;

public record ConnectionDeniedDueToDecoupledEvent : IConnectionEvents;
