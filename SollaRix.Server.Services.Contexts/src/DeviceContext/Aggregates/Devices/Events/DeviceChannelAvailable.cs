/*
 * Event describing a channel that has become available on a device, with its identity, type,
 * location and capabilities.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceChannelAvailable : EventBase
    {
        public Guid ChannelId { get; set; }
        public string? Name { get; set; }

        public int ChannelNumber { get; set; }
        
        public string DeviceName { get; set; }

        public ChannelType ChannelType { get; set; }

        public string? SerialNumber { get; set; }

        public string? Path { get; set; }

        public bool IsCellInserted { get; set; }
        
        /// <summary>
        /// Nullable and not tied by the type to IsCellInserted, so it may be null either way.
        /// </summary>
        public string? CellTag { get; set; }

        /// <summary>
        /// Board and firmware details are nullable strings, so each may be absent on its own.
        /// </summary>
        public string? BoardId { get; set; }
        public string? BoardVersion { get; set; }
        public string? FirmwareVersion { get; set; }
        public string? FirmwareDate { get; set; }

        public IList<IChannelCapability> Capabilities { get; set; }
    }
}
