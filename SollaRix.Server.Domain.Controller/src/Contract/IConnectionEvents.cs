namespace SollaRix.Server.Domain.Controller.Contract;

/// <summary>
/// Marks events about the connection to a controller (connected, disconnected, refused, needs an
/// update); a runtime controller updates its connection state from them.
/// </summary>
public interface IConnectionEvents;
