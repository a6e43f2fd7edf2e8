/*
 * Holds the scheme, server, port and route that together describe a SignalR endpoint.
 */
namespace SollaRix.Server.Settings
{
    public class SignalRSettings
    {
        public string ServiceScheme { get; set; }

        public string Server { get; set; }

        public int Port { get; set; }

        public string Route { get; set; }
    }
}
