/*
 * Collects statistics messages from many writers into one bounded channel, which a single
 * long-running loop drains in order. That loop keeps one statistics bucket per device in a
 * concurrent map: start messages create channels, rate and transfer messages update them, and stop
 * messages remove them. Separately, a one-second timer sums every device's queue state into a
 * system-wide message and sends it through the notification service, but only when the totals
 * change. StartAsync must run before anything is read. StopAsync or Dispose completes the channel
 * so the loop can drain and end.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector;
using SollaRix.Server.Contract.Connections.Query.Statistics.Collector.Messages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Notification.SignalR;
using SollaRix.Server.Contract.Notification.SignalR.Device;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.PatTester.Statistics;

public class StatisticsCollector : IStatisticsCollector, IStartStopAble, IDisposable
{
   /// <summary>
   /// Logs trace details per message, warnings for dropped writes or failed adds, and errors from
   /// the processing loop.
   /// </summary>
   private readonly ILogger<StatisticsCollector> _logger;
   private readonly IFactory<IDeviceStatistics, DeviceStatisticsConfig> _deviceFactory;
   private Task? _processingTask;
   
   private readonly INotification _notification;
   private readonly IDisposable _disposable;
   
   /// <summary>
   /// Holds up to 100,000 pending messages; when it is full, writers wait instead of dropping.
   /// SingleReader matches the one ProcessChannelAsync loop, while any number of callers may write.
   /// </summary>
   private readonly Channel<IStatisticsMessage> _channel = Channel.CreateBounded<IStatisticsMessage>(
      new BoundedChannelOptions(100_000)
      {
         FullMode = BoundedChannelFullMode.Wait,
         SingleReader = true,
         SingleWriter = false
      });

   private readonly Subject<DeviceQueueStateMessage> _deviceSubject = new();
   private readonly CompositeDisposable _disposables = new();

   /// <summary>
   /// Keyed by device id only; a bucket holds that device's channels. It is concurrent because the
   /// timer reads Values on its own thread while the processing loop adds and removes entries.
   /// </summary>
   private readonly ConcurrentDictionary<Guid, IDeviceStatistics> _queueStore = new();

   public StatisticsCollector(
      ILogger<StatisticsCollector> logger,
      IFactory<IDeviceStatistics, DeviceStatisticsConfig> deviceFactory,
      INotification notification)
   {
      _logger = logger;
      _deviceFactory = deviceFactory;
      _notification = notification;

      // Ticks immediately and then every second, snapshotting the buckets into a list so the sums
      // work on a stable copy. For example, two devices with 3 and 5 items in queue give
      // ItemsInQueue 8. That sum is done in long and then cast back to ulong. DistinctUntilChanged
      // suppresses ticks whose totals equal the previous ones, so an idle system sends nothing.
      _disposable = Observable.Timer(TimeSpan.Zero, TimeSpan.FromSeconds(1))
         .SelectTry(_ => _queueStore.Values.ToList())
         .SelectResult(item =>
            new SystemQueueStateMessage
            {
               ItemsProcessedController = item.Sum(x => x.DeviceQueueStateMessage.ItemsProcessedController),
               ItemsProcessedServer = item.Sum(x => x.DeviceQueueStateMessage.ItemsProcessedServer),
               ItemsInQueue = (ulong) item.Sum(x => (long) x.DeviceQueueStateMessage.ItemsInQueue),
               BytesReceived = item.Sum(x => x.DeviceQueueStateMessage.BytesReceived),
               BytesSended = item.Sum(x => x.DeviceQueueStateMessage.BytesSended)
            })
         .DistinctUntilChanged()
         .DoResult(item => _logger.LogTrace(
            "STATISTICS-SYSTEM-> Bytes Received: {BytesReceived}, Bytes Sended: {BytesSended}, Processed: {Processed}, Queue: {Queue}",
            item.BytesReceived, item.BytesSended, item.ItemsProcessedController, item.ItemsInQueue))
         .SelectResultAsync(async item =>
         {
            await _notification.NotifyAsync(item).ConfigureAwait(false);
            return item;
         }, "sending system state")
         .SubscribeResult(_logger);
   }

   public void Dispose()
   {
      // Stops the timer first so no further system notifications are produced. TryComplete does
      // not throw if StopAsync already completed the writer.
      _disposable.Dispose();
      _channel.Writer.TryComplete();
      _processingTask?.Dispose();
      _deviceSubject.Dispose();
      _disposables.Dispose();
   }
   
   public async Task ProcessMessageAsync(IStatisticsMessage message)
   {
      // WaitToWriteAsync waits while the channel is full and returns false once it is completed.
      // In that case the loop body never runs and the message is discarded without a log.
      while (await _channel.Writer.WaitToWriteAsync().ConfigureAwait(false))
      {
         // Another writer can take the freed slot between the wait and this call. The message is
         // then logged and dropped, and the method returns either way, so at most one write is
         // attempted.
         if (!_channel.Writer.TryWrite(message))
            _logger.LogWarning("Could not add statistics message to collector for channel {ChannelId}",
               message.ChannelId);
         return;
      }
   }
   
   public Task StartAsync(CancellationToken token)
   {
      // LongRunning gives the reading loop its own thread rather than a pool thread, because it
      // lives until the channel completes.
      _processingTask = Task.Factory.StartNew(ProcessChannelAsync, TaskCreationOptions.LongRunning);
      IsStarted = true;
      return Task.CompletedTask;
   }
   
   public Task StopAsync(CancellationToken token)
   {
      // Complete throws if the writer is already completed, so a second StopAsync fails. Messages
      // already queued are still read before the loop exits.
      _channel.Writer.Complete();
      IsStarted = false;
      return Task.CompletedTask;
   }

   public bool IsStarted { get; private set; }

   private async Task ProcessChannelAsync()
   {
      try
      {
         // Returns false only after the writer is completed and every queued message has been
         // read. Messages are therefore processed one at a time in arrival order.
         while (await _channel.Reader.WaitToReadAsync().ConfigureAwait(false))
         {
            var message = await _channel.Reader.ReadAsync().ConfigureAwait(false);

            try
            {
               switch (message)
               {
                  case MultimeterMessage msg:
                     await ProcessAsync(msg).ConfigureAwait(false);
                     break;
                  case RateQueueMessage msg:
                     Process(msg);
                     break;
                  case SendReceivedTransferredMessage msg:
                     Process(msg);
                     break;
                  case StartProcessingMessage msg:
                     Process(msg);
                     break;
                  case StopProcessingMessage msg:
                     Process(msg);
                     break;
                  default:
                     // An unknown message type is caught by the handler below and logged, so the
                     // loop continues with the next message.
                     throw new ArgumentOutOfRangeException(nameof(message));
               }
            }
            catch (Exception e)
            {
               // The per-message catch keeps one bad message from ending the loop. The outer catch
               // only handles failures of the reader itself, after which nothing more is
               // processed.
               _logger.LogError(e,
                  "Could not process statistics message for channel {ChannelId}, device {DeviceId}, and message id {MessageId}",
                  message.ChannelId, message.DeviceId, message.MessageId);
            }
         }
      }
      catch (Exception e)
      {
         _logger.LogError(e, "Statistics collector failed while reading");
      }
   }

   private Task ProcessAsync(MultimeterMessage message)
   {
      _logger.LogTrace("STATISTICS-> Processing Multimeter-Message. DeviceId:{DeviceId} ChannelId:{ChannelId}",
         message.DeviceId, message.ChannelId);

      // Multimeter readings bypass the device buckets entirely and are forwarded as a
      // device-channel notification. The loop awaits this send before reading the next message.
      return _notification.NotifyAsync(new DeviceChannelMultimeterMessage
      {
         I12 = message.I12,
         I1R = message.I1R,
         I2R = message.I2R,
         V12 = message.V12,
         V1R = message.V1R,
         V2R = message.V2R,
         ChannelId = message.ChannelId,
         DeviceId = message.DeviceId
      });
   }
   
   private void Process(SendReceivedTransferredMessage message)
   {
      _logger.LogTrace(
         "STATISTICS-> Processing Send-Receive Message. DeviceId:{DeviceId} ChannelId:{ChannelId}, BytesSend:{BytesSend}, BytesReceived:{BytesReceived}",
         message.DeviceId, message.ChannelId, message.BytesSend, message.BytesReceived);
      
      var key = new ChannelKey {ChannelId = message.ChannelId, DeviceId = message.DeviceId};

      // Data for a device with no bucket, meaning no start message was seen or it was already
      // stopped, is only trace-logged and discarded.
      if (_queueStore.TryGetValue(key.DeviceId, out var device))
         device.AddTransferredData(key, message);
      else
         _logger.LogTrace(
            "STATISTICS-> Device not Found for Send-Receive Message. DeviceId:{DeviceId} ChannelId:{ChannelId}",
            message.DeviceId, message.ChannelId);
   }
   
   private void Process(RateQueueMessage message)
   {
      _logger.LogTrace(
         "STATISTICS-> Processing Rate-Queue Message. DeviceId:{DeviceId} ChannelId:{ChannelId}, Rate:{Rate}, Queue:{Queue}",
         message.DeviceId, message.ChannelId, message.RateOfItemsCreatedByControllerPerSecond, message.Queue);

      var key = new ChannelKey {ChannelId = message.ChannelId, DeviceId = message.DeviceId};

      if (_queueStore.TryGetValue(key.DeviceId, out var device))
         device.AddRateQueueData(key, message);
      else
         _logger.LogTrace("STATISTICS-> Device not Found for Rate-Queue Message. DeviceId:{DeviceId} ChannelId:{ChannelId}",
            message.DeviceId, message.ChannelId);
   }
   
   private void Process(StartProcessingMessage message)
   {
      _logger.LogTrace("STATISTICS-> Processing Start Message. DeviceId:{DeviceId} ChannelId:{ChannelId}",
         message.DeviceId, message.ChannelId);

      var key = new ChannelKey {ChannelId = message.ChannelId, DeviceId = message.DeviceId};
      
      // The first start message for a device creates its bucket through the factory. Later start
      // messages for other channels add channels to the same bucket.
      if (_queueStore.TryGetValue(message.DeviceId, out var device))
      {
         device.CreateChannel(key);
      }
      else
      {
         var deviceBucket = _deviceFactory.Create(new DeviceStatisticsConfig {DeviceId = message.DeviceId});

         // The processing loop is the only writer to the store, so the bucket found absent above
         // is normally still absent here.
         if (_queueStore.TryAdd(message.DeviceId, deviceBucket))
            deviceBucket.CreateChannel(key);
         else
            _logger.LogWarning("STATISTICS-> Could not add Device. DeviceId:{DeviceId} ChannelId:{ChannelId}",
               message.DeviceId, message.ChannelId);
      }
   }

   private void Process(StopProcessingMessage message)
   {
      _logger.LogTrace("STATISTICS-> Processing Stop Message. DeviceId:{DeviceId} ChannelId:{ChannelId}",
         message.DeviceId, message.ChannelId);
      
      var key = new ChannelKey {ChannelId = message.ChannelId, DeviceId = message.DeviceId};
      
      // A stop for an unknown device is ignored.
      if (!_queueStore.TryGetValue(key.DeviceId, out var device))
         return;

      device.RemoveChannel(key);

      // The bucket is removed from the store and then disposed only when its last channel is gone.
      // The timer's next snapshot then no longer includes it.
      if (!device.IsEmpty)
         return;

      _queueStore.TryRemove(key.DeviceId, out _);
      device.Dispose();
   }
}
