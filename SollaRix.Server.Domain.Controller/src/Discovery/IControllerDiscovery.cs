/*
 * Finds testers through a current device list, a lookup by candidate network addresses, a
 * cancellable search, decoupling by hostname and major version, and a host ping.
 */
namespace SollaRix.Server.Domain.Controller.Discovery;

public interface IControllerDiscovery {
    IReadOnlyCollection<DiscoveredTester> GetDevices();
    Task<DiscoveredTester> CheckByNetworkAddressAsync(string[] networkAddresses);
    Task<IList<DiscoveredTester>> SearchAsync(CancellationToken cancellationToken);
    Task DecoupleAsync(string testerHostname, int majorVersion);
    Task<bool> PingHostAsync(string hostNameOrAddress);
}
