/*
 * Load-tests the notification pipeline. Once AllReadmodelsLive arrives, Handle waits five seconds
 * and then starts 20 tasks. Each task publishes 20000 numbered SignalRPenetrationMessage instances
 * through INotification, 400000 in all, over disjoint number ranges.
 */
using SollaRix.Server.Contract.Notification.Internal.Readmodel;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Notification.SignalR.PenetrationTest
{
    public class SignalRPenetrationTest
    {
        private readonly INotification _notification;
        private readonly ILogger<SignalRPenetrationTest> _logger;
        private const int _numThreadIterations = 20000;
        private const int _numThreads = 20;

        public SignalRPenetrationTest(INotification notification, ILogger<SignalRPenetrationTest> logger)
        {
            _notification = notification;
            _logger = logger;
        }

        /// <summary>
        /// Starts each NotifyAsync call without awaiting it and returns a completed task whether or
        /// not those sends have finished.
        /// </summary>
        private Task SendMessagesNoAwaitAsync(int threadNum)
        {
            // Thread n covers n*20000 to n*20000+19999; for n = 3 that is 60000 to 79999.
            var start = threadNum * _numThreadIterations;
            var end = start + _numThreadIterations;
            for (var i = start; i < end; i++)
            {
                _notification.NotifyAsync(new SignalRPenetrationMessage { MessageNumber = i });                
            }
            return Task.CompletedTask;
        }

        private async Task SendMessagesAsync(int threadNum)
        {
            var start = threadNum * _numThreadIterations;
            var end = start + _numThreadIterations;
            for (var i = start; i < end; i++)
            {
               // Awaits each send before starting the next, so one task's messages go out one at a
               // time, in order.
               await _notification.NotifyAsync(new SignalRPenetrationMessage { MessageNumber = i }).ConfigureAwait(false);              
            }
            _logger.LogInformation("SignalR: Thread {Num} returned", threadNum);
        }

        public async Task Handle(AllReadmodelsLive notification, CancellationToken cancellationToken)
        {
            await Task.Delay(5000).ConfigureAwait(false);
            _logger.LogWarning("SignalR: starting PENETRATION TEST");
            for(var i = 0; i < _numThreads; i++)
            {
                var threadNum = i;
                // The started tasks are not awaited, so Handle returns once they are scheduled;
                // each task's log line marks its finish.
                Task.Factory.StartNew(() => SendMessagesAsync(threadNum));
            }            
        }
    }
}
