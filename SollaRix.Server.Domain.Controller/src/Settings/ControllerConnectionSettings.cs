/*
 * Binds the ControllerConnectionSettings configuration section to protocol and port pairs for
 * reaching controllers, with built-in defaults.
 */
using SollaRix.Server.Utils.Server.Configuration;

namespace SollaRix.Server.Domain.Controller.Settings
{
    public record ControllerConnectionProtocolAndPort(string Protocol, string Port);

    [ConfigurationSection("ControllerConnectionSettings")]
    public record ControllerConnectionSettings()
    {
        /// <summary>
        /// Plain HTTP and unsecured WebSockets default to port 4712, while HTTPS and secured
        /// WebSockets default to 5712; ports stay strings here.
        /// </summary>
        public ControllerConnectionProtocolAndPort Http { get; set; } = new("http", "4712");

        public ControllerConnectionProtocolAndPort Https { get; set; } = new("https", "5712");

        public ControllerConnectionProtocolAndPort WebSockets { get; set; } = new("ws", "4712");

        public ControllerConnectionProtocolAndPort WebSocketsSecured { get; set; } = new("wss", "5712");
    }
}
