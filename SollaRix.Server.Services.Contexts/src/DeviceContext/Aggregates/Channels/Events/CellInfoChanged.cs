/*
 * Event with the four values of ChangeCellInfo plus CellId, DeviceId, DeviceName and ChannelName.
 * That command lacks these four, so they come from somewhere other than the command.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class CellInfoChanged : EventBase
    {
        public string CellTag { get; set; }
        public Guid CellId { get; set; }
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string ChannelName { get; set; }
        public string EepromContent { get; set; }
        public bool HasPatButton { get; set; }
        public bool IsAssignable { get; set; }
    }
}
