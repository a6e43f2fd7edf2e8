/*
 * Connection lifecycle states of a controller, implicitly numbered from Disconnected at 0. Every
 * member except the last has a Description attribute holding a display label.
 */
using System.ComponentModel;

namespace SollaRix.Server.Contract.Connections
{
    public enum ControllerConnectionState
    {
        [Description("Offline")]
        Disconnected,
        [Description("Searching")]
        CheckAvailability,
        [Description("Resetting Device")]
        ResettingDevice,
        [Description("Registering Server")]
        RegisteringServerOnDevice,
        [Description("Unregistering Server")] 
        UnregisteringServerOnDevice,
        [Description("Connecting Channels")]
        ConnectingDeviceChannel,
        [Description("Ready")]
        Processing,
        [Description("Disconnecting Channels")] 
        DisconnectingChannels,
        [Description("Reconnecting")]
        ReConnecting,
        [Description("Invalid Version")]
        InvalidVersion,
        /// <summary>
        /// Implicitly numbered 10 and the only member without a Description; inserting members
        /// earlier shifts every later value.
        /// </summary>
        Updating,
    }
}
