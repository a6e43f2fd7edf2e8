namespace SollaRix.Server.Contract.Connections.Query
{
    using System;

    /// <summary>
    /// A full description of a user channel connection status
    /// </summary>
    public class ConnectionStatus
    {
        public Guid ConnectionId
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cell was inserted when connected.
        /// </summary>
        public bool IsCellInserted
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the channel number.
        /// </summary>
        public int ChannelNumber
        {
            get; set;
        }

        /// <summary>
        /// Text fields default to placeholder strings instead of null, so a status built without
        /// hardware details still reads as unknown.
        /// </summary>
        public string Name
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the channel serial number.
        /// </summary>
        public string SerialNumber
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the type of the channel.
        /// </summary>
        public string ChannelType
        {
            // ChannelType and State both default to "NoHardware", so a status that is never filled
            // in reports no hardware.
            get; set;
        } = "NoHardware";

        /// <summary>
        /// Gets or sets the state of the channel.
        /// </summary>
        public string State
        {
            get; set;
        } = "NoHardware";

        /// <summary>
        /// Gets or sets the plugin path.
        /// </summary>
        public string Path
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the cell tag.
        /// </summary>
        public string CellTag
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the board id.
        /// </summary>
        public string BoardId
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the board version.
        /// </summary>
        public string BoardVersion
        {
            // Unlike the other text fields, the board version defaults to "0" rather than
            // "unknown".
            get; set;
        } = "0";

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the firmware date.
        /// </summary>
        public string FirmwareDate
        {
            get; set;
        } = "unknown";

        /// <summary>
        /// Gets or sets the type of the tester.
        /// </summary>
        public string TesterType
        {
            // Free text kept as given here; DeviceStatus is the type that maps a tester type to a
            // ControllerType.
            get; set;
        } = "unknown";
    }
}
