/*
 * Statistics message identified by device, channel and message ids, each init-only.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Query.Statistics.Collector
{
    public interface IStatisticsMessage
    {
        Guid DeviceId { get; init; }
        Guid ChannelId { get; init; }
        Guid MessageId { get; init; }
    }
}
