namespace SollaRix.Server.Domain.Controller.Discovery;

/// <summary>
/// Finds controllers on the network; resolving it at start begins the discovery.
/// </summary>
public interface IDiscoveryManager;
