/*
 * Positional record describing one channel's connection, pause and pending-acknowledgement state
 * as returned by a device connection query.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections
{
    public record ChannelConnectionStateResponse(string StreamName, Guid ChannelId, bool ForwardQueueStateToStatistics, string ChannelType, string IsConnected, bool IsPaused, int ItemsToAcknowledgeCount);
}
