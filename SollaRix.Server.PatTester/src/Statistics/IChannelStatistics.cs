using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Notification.SignalR.Device;

namespace SollaRix.Server.PatTester.Statistics;

/// <summary>
/// Owns per-channel aggregates, and Dispose releases them when the channel is removed.
/// </summary>
public interface IChannelStatistics : IDisposable
{
    /*
     * Traffic statistics
     */
    // Add messages
    void AddTransferredData(SendReceivedTransferredMessage message);


    // Rate queue messages
    void AddRateQueueData(RateQueueMessage message);


    /*
     * States and errors
     */
    // State messages
    ChannelQueueStateMessage ChannelQueueStates { get; }
}
