/*
 * Hosted service that, while running, forces a full garbage collection about every sixty seconds
 * and then logs managed and process memory at debug level. StartAsync launches a long-running loop
 * that ticks once per second. StopAsync raises a stop flag and waits for that loop to finish.
 * Dispose releases the loop task only after it has completed.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using NorraVio.Hardware.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NorraVio.Tools
{
    [ExcludeFromCodeCoverage]
    public class GarbageCollectorCaller : IHostedService, IDisposable
    {
        private readonly ILogger<GarbageCollectorCaller> _logger;
        private readonly Process _process = Process.GetCurrentProcess();
        /// <summary>
        /// Indexed by the power of 1024, so index 2 is "MB".
        /// </summary>
        private readonly static string[] Suffix = ["B", "KB", "MB", "GB", "TB", "PB", "EB"];
        private Task? _gcCalls;
        private bool _stop;

        public GarbageCollectorCaller(ILogger<GarbageCollectorCaller> logger)
        {
            // Every entry from this logger carries a Scope value of "GC".
            _logger = new ScopedLogger<GarbageCollectorCaller>(logger, new Dictionary<string, object> { { "Scope", "GC" } });
        }
        public void Dispose()
        {
            // The loop task can be disposed only once it has ended, that is after StopAsync.
            if (_gcCalls?.IsCompleted == true)
            {
                _gcCalls.Dispose();
            }
            _process.Dispose();
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            _stop = false;
            // StartNew with an async delegate yields a Task<Task>. Unwrap gives the task that ends
            // when the loop itself ends, which is what StopAsync awaits.
            _gcCalls = Task.Factory.StartNew(ExecuteGcInLoopAsync, TaskCreationOptions.LongRunning).Unwrap();
            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // The loop checks this flag only between one-second delays, so stopping can take up to
            // about a second.
            _stop = true;
            if (_gcCalls is not null)
            {
                await _gcCalls.ConfigureAwait(false);
            }
        }

        private async Task ExecuteGcInLoopAsync()
        {
            int counter = 0;

            while (!_stop)
            {
                counter++;
                // The counter passes 59 on the sixtieth tick, so collections are spaced by sixty
                // delays plus the time spent collecting.
                if (counter > 59)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    // The second collection reclaims objects whose finalizers have just run.
                    GC.Collect();

                    counter = 0;

                    _process.Refresh();
                    var managedMemory = GC.GetTotalMemory(forceFullCollection: false);
                    // The value logged as process memory is the private memory size of the
                    // process.
                    var workingSet = _process.PrivateMemorySize64;
                    _logger.LogDebug("GC Memory : {GcMemory} {GcMemoryExtension}, Process Memory : {ProcessMemory} {ProcessMemoryExtention} ", GetRoundedBytes(managedMemory), GetByteExtension(managedMemory), GetRoundedBytes(workingSet), GetByteExtension(workingSet));
                }
                await Task.Delay(1000).ConfigureAwait(false);
            }
        }

        private static string GetByteExtension(long byteCount)
        {
            // The logarithm of zero is negative infinity, so zero is handled before the place is
            // computed.
            if (byteCount == 0)
            {
                return "0" + Suffix[0];
            }

            // For example, 1,572,864 bytes gives a base-1024 log of about 2.06, which floors to 2,
            // so the suffix is "MB".
            var place = Convert.ToInt32(Math.Floor(Math.Log(byteCount, 1024)));
            return Suffix[place];
        }
        private static double GetRoundedBytes(long byteCount)
        {
            if (byteCount == 0)
            {
                return 0;
            }

            var place = Convert.ToInt32(Math.Floor(Math.Log(byteCount, 1024)));
            // For the same 1,572,864 bytes this gives 1,572,864 / 1,048,576 = 1.5.
            return Math.Round(byteCount / Math.Pow(1024, place), 2);
        }
    }
}
