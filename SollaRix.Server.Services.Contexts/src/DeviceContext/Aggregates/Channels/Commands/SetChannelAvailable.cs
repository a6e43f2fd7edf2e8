/*
 * Command for an existing ChannelAggregate that repeats every property of CreateChannel. It adds
 * cell state (IsCellInserted, CellTag) and board data (BoardId, BoardVersion, FirmwareVersion,
 * FirmwareDate).
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    /// <summary>
    /// Unlike CreateChannel, it implements only IDeviceId and not IChannelName, and its attribute
    /// sets isCreationCommand to false.
    /// </summary>
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class SetChannelAvailable : CommandBase,
        IDeviceId
    {
        public int ChannelNumber { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        /// <summary>
        /// Defaults to an empty list, so it is non-null unless set to null.
        /// </summary>
        public IList<IChannelCapability> ChannelCapabilities { get; set; } = new List<IChannelCapability>();
        public Guid DeviceId { get; set; }
        public ChannelType ChannelType { get; set; }
        public string SerialNumber { get; set; }
        public string Path { get; set; }
        public bool IsCellInserted { get; set; }
        public string CellTag { get; set; }
        public string BoardId { get; set; }
        public string BoardVersion { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareDate { get; set; }
    }
}
