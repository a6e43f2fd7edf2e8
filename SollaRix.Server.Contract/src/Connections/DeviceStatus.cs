namespace SollaRix.Server.Contract.Connections
{
    using System;
    using System.Globalization;
    using Version = Query.DeviceInterface.Version;

    /// <summary>
    /// Snapshot of a device's reachability, availability and server connection.
    /// </summary>
    public class DeviceStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether device is reachable. Device is reachable if connection to data
        /// owner is successfully established and communication is possible between server and device.
        /// </summary>
        public bool IsReachable
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether device is available. Device is available if it is reachable and does not have an active connection.
        /// </summary>
        public bool IsAvailable
        {
            get; set;
        }


        /// <summary>
        /// Both ids default to Guid.Empty rather than a fresh value, so an unset id is
        /// recognizable.
        /// </summary>
        public Guid StartId
        {
            get; set;
        } = Guid.Empty;

        public Guid DeviceId
        {
            get; set;
        } = Guid.Empty;


        public Version Version
        {
            get; set;
        }

        /// <summary>
        /// Defaults to an empty string so ControllerType can always lower-case it; setting it to
        /// null makes ControllerType throw.
        /// </summary>
        public string TesterType
        {
            get; set;
        } = string.Empty;

        /// <summary>
        /// Derived on every read and never stored, so it follows TesterType.
        /// </summary>
        public ControllerType ControllerType
        {
            get
            {
                return ToControllerType(TesterType);
            }
        }

        private static ControllerType ToControllerType(string input)
        {
            // Matching is case-insensitive and culture-invariant, so "PT16" and "pt16" both give
            // I16; any other text, including empty, gives Unknown.
            return (input.ToLower(CultureInfo.InvariantCulture)) switch
            {
                "pch1" => ControllerType.X,
                "pt16" => ControllerType.I16,
                _ => ControllerType.Unknown,
            };
        }

        /// <summary>
        /// Gets or sets a value indicating whether the device is currently connected to a server.
        /// </summary>
        public bool IsConnectedToServer
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the server the device is connected to; each device can be connected to only one server.
        /// </summary>

        public Uri ConnectedServer
        {
            get; set;
        }
    }
}
