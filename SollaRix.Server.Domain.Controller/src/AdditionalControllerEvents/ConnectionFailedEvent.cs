/*
 * Positional record for a connection event that carries the Exception supplied at construction.
 */
using SollaRix.Server.Domain.Controller.Contract;

namespace SollaRix.Server.Domain.Controller.AdditionalControllerEvents;

public record ConnectionFailedEvent(System.Exception Exception) : IConnectionEvents;
