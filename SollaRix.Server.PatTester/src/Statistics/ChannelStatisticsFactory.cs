/*
 * Creates one ChannelStatistics for a given channel key. Each Create call invokes both injected
 * delegates, so every channel gets whatever logger and notification the delegates return at that
 * moment. Its publishing timer starts as soon as it is created.
 */
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using System;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Notification.SignalR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Statistics;

public class ChannelStatisticsFactory : IFactory<IChannelStatistics, ChannelStatisticsConfig>
{
    private readonly Func<ILogger<ChannelStatistics>> _loggerFactory;
    private readonly Func<INotification> _notificationFactory;

    public ChannelStatisticsFactory(Func<ILogger<ChannelStatistics>> loggerFactory, Func<INotification> notificationFactory)
    {
        _loggerFactory = loggerFactory;
        _notificationFactory = notificationFactory;
    }

    /// <summary>
    /// Only config.Key is used from the configuration.
    /// </summary>
    public IChannelStatistics Create(ChannelStatisticsConfig config) =>
        new ChannelStatistics(_loggerFactory(), config.Key, _notificationFactory());
}
