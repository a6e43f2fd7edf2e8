/*
 * Holds one channel's fixed settings and compares configs by value on stream name, channel id and
 * the statistics flag.
 */
using System;
using SollaRix.Server.Contract.Connections;

namespace SollaRix.Server.PatTester.Controller.RenneTra {
    public class RenneTraChannelConfig {
        public RenneTraChannelConfig(string streamName, Guid channelId, bool forwardQueueStateToStatistics, ChannelType channelType) {
            StreamName = streamName;
            ChannelId = channelId;
            ForwardQueueStateToStatistics = forwardQueueStateToStatistics;
            ChannelType = channelType;
        }

        public Guid ChannelId { get; }

        public bool ForwardQueueStateToStatistics { get; }

        public string StreamName { get; }

        public ChannelType ChannelType { get; }


        /// <summary>
        /// ChannelType is not compared, so two configs that differ only in channel type are equal.
        /// </summary>
        protected bool Equals(RenneTraChannelConfig other) {
            return StreamName == other.StreamName 
                && ChannelId.Equals(other.ChannelId) 
                && ForwardQueueStateToStatistics == other.ForwardQueueStateToStatistics;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a subclass instance never equals a base
            // instance.
            return obj.GetType() == this.GetType() && Equals((RenneTraChannelConfig)obj);
        }

        public override int GetHashCode() {
            // Uses the same three values as Equals, so equal configs always give equal hash codes.
            return HashCode.Combine(StreamName, ChannelId, ForwardQueueStateToStatistics);
        }

        public static bool operator ==(RenneTraChannelConfig left, RenneTraChannelConfig right) {
            // Static object.Equals returns true for two nulls and false for one null; otherwise it
            // calls the override above.
            return Equals(left, right);
        }

        public static bool operator !=(RenneTraChannelConfig left, RenneTraChannelConfig right) {
            return !Equals(left, right);
        }
    }
}
