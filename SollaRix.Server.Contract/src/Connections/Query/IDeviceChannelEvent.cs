/*
 * Device event narrowed to one channel, adding channel id, cell id and ChannelType.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IDeviceChannelEvent : IDeviceEvent
    {
        Guid ChannelId { get; set; }
        Guid CellId { get; set; }
        ChannelType ChannelType { get; set; }
    }
}
