namespace SollaRix.Server.Domain.Controller.Runtime.Connection;

/// <summary>
/// Defines the contract for factory methods that create controller connection instances.
/// </summary>
public interface IControllerConnectionFactory {
    /// <summary>
    /// Creates a new SignalR-based controller connection.
    /// </summary>
    /// <returns>A new instance of an IControllerConnection implementation using SignalR.</returns>
    IControllerConnection CreateSignalRConnection();
    /// <summary>
    /// Creates a new simulated controller connection for testing purposes.
    /// </summary>
    /// <returns>A new instance of an IControllerConnection implementation using simulation.</returns>
    IControllerConnection CreateSimulatedConnection();
}
