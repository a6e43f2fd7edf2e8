/*
 * Keeps the latest byte totals, rates and queue length for one device channel and publishes them
 * as a ChannelQueueStateMessage. AddTransferredData and AddRateQueueData overwrite a private
 * struct. A timer started in the constructor reads that struct once per second, starting
 * immediately, on a new-thread scheduler. Samples that differ from the previous one are logged,
 * sent through the notification, and stored in ChannelQueueStates only if sending succeeds.
 * Dispose ends the timer subscription.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Statistics
{
    public class ChannelStatistics : IChannelStatistics
    {
        /// <summary>
        /// Both Add methods change this struct in place and the timer callback reads it. Because it
        /// is a field, assigning to its members updates the stored value and not a copy.
        /// </summary>
        private IoStat _lastStat;
        private readonly IDisposable _channelQueueStatesDisposable;

        public ChannelStatistics(ILogger<ChannelStatistics> logger, ChannelKey key, INotification notification)
        {
            // Zeroed state for this channel. ChannelQueueStates holds it until the first
            // successful send, and again if the pipeline completes.
            var nullMessage = new ChannelQueueStateMessage
            {
                BytesReceived = 0,
                BytesSended = 0,
                ChannelId = key.ChannelId,
                DeviceId = key.DeviceId,
                ItemsProcessedController = 0,
                ItemsProcessedServer = 0,
                ItemsInQueue = 0,
            };

            ChannelQueueStates = nullMessage;

            // Each tick builds a message from _lastStat. DistinctUntilChanged drops a message
            // equal to the previous one, using the message type's equality. Failed sends are
            // logged and filtered out. For example, if sending at the third tick fails,
            // ChannelQueueStates keeps the second tick's value. The Concat makes
            // ChannelQueueStates fall back to nullMessage once the upstream sequence completes.
            _channelQueueStatesDisposable =
                Observable
                    .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
                    .SubscribeOn(NewThreadScheduler.Default)
                    .Select(_ => new ChannelQueueStateMessage
                    {
                        BytesReceived = _lastStat.BytesReceived,
                        BytesSended = _lastStat.BytesSended,
                        ChannelId = key.ChannelId,
                        DeviceId = key.DeviceId,
                        ItemsProcessedController = _lastStat.RateOfItemsCreatedByControllerPerSecond,
                        ItemsProcessedServer = _lastStat.RateOfItemsTransferredToServerPerSecond,
                        ItemsInQueue = _lastStat.Queue,
                    })
                    .DistinctUntilChanged()
                    .Do(item => logger.LogTrace("STATISTICS-CHANNEL-> DeviceId: {DeviceId}, ChannelIId:{ChannelId} Bytes Received: {BytesReceived}, Bytes Sended: {BytesSended}, Processed: {Processed}, Queue: {Queue}", item.DeviceId, item.ChannelId, item.BytesReceived, item.BytesSended, item.ItemsProcessedController, item.ItemsInQueue))
                    .SelectTryAsync(async item => { await notification.NotifyAsync(item).ConfigureAwait(false); return item; }, "sending channel state")
                    .LogFailedResult(logger)
                    .Where(item => !item.HasError)
                    .Select(item => item.Value)
                    .Concat(Observable.Return(nullMessage))
                    .Subscribe(item => ChannelQueueStates = item);
        }

        /// <summary>
        /// Replaces the stored byte totals with the message's values instead of adding to them. The
        /// next timer tick publishes them.
        /// </summary>
        public void AddTransferredData(SendReceivedTransferredMessage message)
        {
            _lastStat.BytesReceived = message.BytesReceived;
            _lastStat.BytesSended = message.BytesSend;
        }

        /// <summary>
        /// Overwrites the queue length and both per-second rates. The controller rate becomes
        /// ItemsProcessedController and the server rate becomes ItemsProcessedServer in the next
        /// published message.
        /// </summary>
        public void AddRateQueueData(RateQueueMessage message)
        {
            _lastStat.Queue = message.Queue;
            _lastStat.RateOfItemsCreatedByControllerPerSecond = message.RateOfItemsCreatedByControllerPerSecond;
            _lastStat.RateOfItemsTransferredToServerPerSecond = message.RateOfItemsTransferredToServerPerSecond;
        }

        /// <summary>
        /// Set only by the timer pipeline. It trails the counters by up to one second and reflects
        /// only messages that were sent successfully.
        /// </summary>
        public ChannelQueueStateMessage ChannelQueueStates { get; private set; }

        public void Dispose()
        {
            _channelQueueStatesDisposable.Dispose();
        }

        /// <summary>
        /// Holds the raw counters between ticks. Queue is unsigned 64-bit and the other counters
        /// are 32-bit signed.
        /// </summary>
        private struct IoStat
        {
            public int BytesReceived { get; set; }
            public int BytesSended { get; set; }
            public int RateOfItemsCreatedByControllerPerSecond { get; set; }
            public int RateOfItemsTransferredToServerPerSecond { get; set; }
            public ulong Queue { get; set; }
        }
    }
}
