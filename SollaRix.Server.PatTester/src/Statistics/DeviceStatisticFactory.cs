/*
 * Creates DeviceStatistics instances. Each Create invokes the logger and channel-factory
 * delegates. The notification delegate is passed on uninvoked, and DeviceStatistics calls it once
 * in its constructor. The channel factory it obtains is then used for every channel that device
 * creates.
 */
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Notification.SignalR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Statistics;

public class DeviceStatisticFactory : IFactory<IDeviceStatistics, DeviceStatisticsConfig>
{
    private readonly Func<ILogger<DeviceStatistics>> _loggerFactory;
    private readonly Func<INotification> _notificationFactory;
    private readonly Func<IFactory<IChannelStatistics, ChannelStatisticsConfig>> _channelFactory;

    public DeviceStatisticFactory(Func<ILogger<DeviceStatistics>> loggerFactory, Func<INotification> notificationFactory, Func<IFactory<IChannelStatistics, ChannelStatisticsConfig>> channelFactory)
    {
        _loggerFactory = loggerFactory;
        _notificationFactory = notificationFactory;
        _channelFactory = channelFactory;
    }

    public IDeviceStatistics Create(DeviceStatisticsConfig statisticsConfig) =>
        new DeviceStatistics(_loggerFactory(), _channelFactory(), _notificationFactory, statisticsConfig);
}
