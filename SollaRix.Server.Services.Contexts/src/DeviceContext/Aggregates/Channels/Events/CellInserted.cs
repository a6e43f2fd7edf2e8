/*
 * Event with the CellTag from InsertCell plus a CellId, the channel name, the device name and a
 * DeviceId, none of which InsertCell carries.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CellInserted : EventBase
    {
        public string CellTag { get; set; }
        public Guid CellId { get; set; }
        public string ChannelName { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
    }
}
