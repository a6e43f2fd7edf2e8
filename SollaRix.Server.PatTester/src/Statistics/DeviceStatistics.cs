/*
 * Tracks per-channel statistics for one device and publishes a device-wide sum. Channels are
 * created and removed by key, and incoming transfer and rate messages are routed to the matching
 * channel. A timer starts in the constructor and fires immediately, then every second. On each
 * tick it reads every channel's ChannelQueueStates, groups them by DeviceId, and sums the counters
 * into a DeviceQueueStateMessage. If that message differs from the previous one, it is stored in
 * DeviceQueueStateMessage, logged and sent through the notification. The stored value is set
 * before sending, so it changes even when the send fails. When the sequence ends or Dispose is
 * called, the property returns to a zeroed message.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Linq;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Statistics;

public class DeviceStatistics : IDeviceStatistics
{
    private readonly ILogger<DeviceStatistics> _logger;
    private readonly IFactory<IChannelStatistics, ChannelStatisticsConfig> _channelFactory;
    private readonly IDisposable _disposable;
    /// <summary>
    /// Concurrent map, so channels can be added or removed while the timer enumerates Values.
    /// </summary>
    private readonly ConcurrentDictionary<ChannelKey, IChannelStatistics> _channelStore = new();

    public DeviceStatistics(
        ILogger<DeviceStatistics> logger,
        IFactory<IChannelStatistics, ChannelStatisticsConfig> channelFactory,
        Func<INotification> notificationFactory,
        DeviceStatisticsConfig statisticsConfig)
    {
        _logger = logger;
        _channelFactory = channelFactory;

        var deviceId = statisticsConfig.DeviceId;

        // Zero totals for this device, shown before the first tick and after the pipeline ends.
        var nullMessage = new DeviceQueueStateMessage
        {
            BytesReceived = 0,
            BytesSended = 0,
            DeviceId = deviceId,
            ItemsProcessedController = 0,
            ItemsProcessedServer = 0,
            ItemsInQueue = 0,
        };

        DeviceQueueStateMessage = nullMessage;

        // Invoked once, so every send for this device goes through the same notification instance.
        var notification = notificationFactory();

        // With an empty store, a tick yields no message and the property keeps its previous value.
        _disposable = Observable
            .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
            .Select(_ => _channelStore.Values
                .Select(item => item.ChannelQueueStates)
                .GroupBy(item => item.DeviceId)
                .Select(item => new DeviceQueueStateMessage
                {
                    DeviceId = item.Key,
                    BytesReceived = item.Sum(x => x.BytesReceived),
                    BytesSended = item.Sum(x => x.BytesSended),
                    ItemsProcessedController = item.Sum(x => x.ItemsProcessedController),
                    ItemsProcessedServer = item.Sum(x => x.ItemsProcessedServer),
                    ItemsInQueue = (ulong)item.Sum(x => (long)x.ItemsInQueue),
                }))
            .SelectMany(item => item)
            .DistinctUntilChanged()
            .Do(item => DeviceQueueStateMessage = item)
            .Do(item => _logger.LogTrace("STATISTICS-DEVICE-> DeviceId: {DeviceId}, Bytes Received: {BytesReceived}, Bytes Sent: {BytesSent}, Processed: {Processed}, Queue: {Queue}", item.DeviceId, item.BytesReceived, item.BytesSended, item.ItemsProcessedController, item.ItemsInQueue))
            .SelectTryAsync(async message => { await notification.NotifyAsync(message).ConfigureAwait(false); return message; }, "sending device statistics")
            .Finally(() =>
            {
                // Runs on completion, error or disposal.
                DeviceQueueStateMessage = nullMessage;
            })
            .SubscribeResult(_logger);
    }

    public bool IsEmpty => _channelStore.IsEmpty;

    public void Dispose() => _disposable.Dispose();

    /// <summary>
    /// The channel's statistics object is built before the insert. If the key already exists, the
    /// existing entry stays, the new object is not stored, and a debug message is logged.
    /// </summary>
    public void CreateChannel(ChannelKey key)
    {
        _logger.LogTrace("STATISTICS-DEVICE-> Creating new Channel. ChannelKey: {@ChannelKey}", key);

        var config = new ChannelStatisticsConfig(key);

        var item = _channelFactory.Create(config);

        if (!_channelStore.TryAdd(key, item))
        {
            _logger.LogDebug("STATISTICS-DEVICE-> Could not add Channel. DeviceId:{DeviceId} ChannelId:{ChannelId}", key.DeviceId, key.ChannelId);
        }
    }

    /// <summary>
    /// Disposing the removed channel stops its timer. An unknown key does nothing.
    /// </summary>
    public void RemoveChannel(ChannelKey key)
    {
        if (_channelStore.TryRemove(key, out var item))
        {
            item.Dispose();
        }
    }

    /// <summary>
    /// Messages for a key that was never created or was already removed are dropped with a warning.
    /// </summary>
    public void AddTransferredData(ChannelKey key, SendReceivedTransferredMessage message)
    {
        if (_channelStore.TryGetValue(key, out var item))
        {
            item.AddTransferredData(message);
        }
        else
        {
            _logger.LogWarning("STATISTICS-DEVICE-> Channel not Found for Send-Receive Message. DeviceId:{DeviceId} ChannelId:{ChannelId}", key.DeviceId, key.ChannelId);
        }
    }

    /// <summary>
    /// Same routing as AddTransferredData, for rate and queue updates.
    /// </summary>
    public void AddRateQueueData(ChannelKey key, RateQueueMessage message)
    {
        if (_channelStore.TryGetValue(key, out var item))
        {
            item.AddRateQueueData(message);
        }
        else
        {
            _logger.LogWarning("STATISTICS-DEVICE-> Channel not Found for Rate-Queue Message. DeviceId:{DeviceId} ChannelId:{ChannelId}", key.DeviceId, key.ChannelId);
        }
    }

    public DeviceQueueStateMessage DeviceQueueStateMessage { get; private set; }
}
