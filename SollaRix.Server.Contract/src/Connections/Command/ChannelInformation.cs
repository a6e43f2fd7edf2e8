/*
 * Immutable pair of a channel id and a cell id, both set in the constructor and read-only
 * afterwards.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Command
{
    public class ChannelInformation
    {
        public ChannelInformation(Guid channelId, Guid cellId)
        {
            ChannelId = channelId;
            CellId = cellId;
        }

        public Guid ChannelId { get; }
        public Guid CellId { get; }
    }
}
