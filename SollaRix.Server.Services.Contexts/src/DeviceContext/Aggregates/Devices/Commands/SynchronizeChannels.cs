/*
 * Command batching channel descriptions for one device; its list starts empty, so a batch without
 * channels holds an empty list rather than null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands
{
    [BelongsToAggregate(typeof(DeviceAggregate), false)]
    public class SynchronizeChannels : CommandBase
    {
        public IList<SynchronizeChannel> ChannelsToSynchronize { get; set; } = new List<SynchronizeChannel>();
    }
}
