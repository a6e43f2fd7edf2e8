using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Notification.SignalR.Device;

namespace SollaRix.Server.PatTester.Statistics;

/// <summary>
/// Channels must be registered through CreateChannel before the Add methods are called with their
/// ChannelKey.
/// </summary>
public interface IDeviceStatistics : IDisposable
{
    /// <summary>
    /// States if any channels are registered....
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// Explicit is required for channel configuration..
    /// </summary>
    void CreateChannel(ChannelKey key);

    /// <summary>
    /// Explicit is required for channel configuration..
    /// </summary>
    void RemoveChannel(ChannelKey key);


    /*
     * Statistics
     */

    // Add messages
    void AddTransferredData(ChannelKey key, SendReceivedTransferredMessage message);

    /// <summary>
    /// Takes the same ChannelKey as AddTransferredData, so rate-queue and traffic data for one
    /// channel stay together.
    /// </summary>
    void AddRateQueueData(ChannelKey key, RateQueueMessage message);



    /*
     * Retrieve stored data...
     */

    DeviceQueueStateMessage DeviceQueueStateMessage { get; }
}
