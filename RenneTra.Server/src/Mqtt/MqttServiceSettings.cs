using System.Net;

namespace RenneTra.Server.Mqtt
{
    /// <summary>
    /// Settings of the embedded MQTT broker: where it listens and who may connect.
    /// </summary>
    public class MqttServiceSettings
    {
        /// <summary>
        /// TCP port of the unencrypted endpoint; the stream client's default is 1881 too.
        /// </summary>
        public int Port { get; set; } = 1881;

        /// <summary>
        /// IPv4 address to listen on; null listens on all addresses.
        /// </summary>
        public IPAddress? BoundAddress { get; set; }

        /// <summary>
        /// IPv6 address to listen on; null listens on all addresses.
        /// </summary>
        public IPAddress? BoundIPv6Address { get; set; }

        /// <summary>
        /// Clients must log in as one of these; a client whose user name is not listed is refused.
        /// </summary>
        public List<MqttUser> Users { get; set; } = new();
    }

    public class MqttUser
    {
        public string UserName { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;
    }
}
