/*
 * Event that holds the same two values, DeviceId and DeviceName, that RenameDevice carries.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Events
{
    public class DeviceRenamed : EventBase
    {
        public Guid DeviceId { get; set; }
        public string DeviceName { get; set; }
    }
}
