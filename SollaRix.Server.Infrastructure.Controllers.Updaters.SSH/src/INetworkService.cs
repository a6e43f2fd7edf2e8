namespace SollaRix.Server.Infrastructure.Controllers.Updaters.SSH
{
    /// <summary>
    /// Provides network address information for the current device.
    /// </summary>
    public interface INetworkService
    {
        /// <summary>
        /// Returns the list of IPv4 addresses considered valid for external communication.
        /// </summary>
        IList<string> GetValidIpAddresses();

        /// <summary>
        /// Scheme used to build web addresses for this host.
        /// </summary>
        string GetWebProtocol();

        /// <summary>
        /// Port used together with the web protocol.
        /// </summary>
        int GetWebPort();
    }
}
