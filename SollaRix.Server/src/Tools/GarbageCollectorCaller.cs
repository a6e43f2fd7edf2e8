using System.Diagnostics;

namespace SollaRix.Server.Tools;

/// <summary>
///     Hosted Service to get a loop with calling garbage collector manually
/// </summary>
public class GarbageCollectorCaller : IHostedService, IDisposable
{
    private readonly ILogger<GarbageCollectorCaller> _logger;
    private readonly Process _process = Process.GetCurrentProcess();
    private Task? _gcCalls;
    private bool _stop;

    /// <summary>
    ///     Building a GarbageCollectorCaller
    /// </summary>
    /// <param name="logger"></param>
    public GarbageCollectorCaller(ILogger<GarbageCollectorCaller> logger)
    {
        _logger = logger;
        _logger.LogInformation("Starting new Memory-Watch");
    }

    /// <summary>
    ///     Dispose running Garbage Collector
    /// </summary>
    public void Dispose()
    {
        // The loop task can be disposed only once it has ended, that is after StopAsync.
        if (_gcCalls?.IsCompleted == true)
        {
            _gcCalls.Dispose();
        }
        _process.Dispose();
    }


    /// <summary>
    ///     Start Hosted Service
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        _stop = false;
        // The loop runs on a dedicated long-running thread so its one-second ticks never occupy a
        // thread-pool worker; the cancellation token is not passed, so only the stop flag ends it.
        _gcCalls = Task.Factory.StartNew(ExecuteGcInLoopAsync, TaskCreationOptions.LongRunning).Unwrap();
        return Task.CompletedTask;
    }

    /// <summary>
    ///     Stopping Hosted service
    /// </summary>
    /// <param name="cancellationToken"></param>
    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // The loop checks this flag once per tick, so stopping can wait up to about one second for
        // the current delay to finish.
        _stop = true;
        if (_gcCalls != null)
        {
            await _gcCalls.ConfigureAwait(false);
        }
    }


    /// <summary>
    ///     longrunning loop for garbage collector
    /// </summary>
    private async Task ExecuteGcInLoopAsync()
    {
        var counter = 0;
        while (!_stop)
        {
            counter++;
            // With a one-second delay per pass, a collection runs about once every 60 seconds.
            if (counter > 59)
            {
                GC.Collect();

                // Finalizers run after the first collection may release more objects, and the
                // second collection reclaims them.
                GC.WaitForPendingFinalizers();
                GC.Collect();

                counter = 0;

                // Process figures are cached until refreshed, so without this the logged private
                // memory would stay at its first reading.
                _process.Refresh();
                var gcMemory = GC.GetTotalMemory(false);
                var privateMemory = _process.PrivateMemorySize64;

                _logger.LogTrace("GC Memory : {GcMemory} {GcMemoryExtension}, Process Memory : {ProcessMemory} {ProcessMemoryExtention} ",
                    GetRoundedBytes(gcMemory), GetByteExtension(gcMemory),
                    GetRoundedBytes(privateMemory), GetByteExtension(privateMemory));
            }

            await Task.Delay(1000).ConfigureAwait(false);
        }
    }

    private static readonly string[] Suffix = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

    private static string GetByteExtension(long byteCount)
    {
        if (byteCount == 0)
        {
            return "0" + Suffix[0];
        }

        // The floor of log base 1024 picks the unit index, for example 5,000,000 bytes gives 2,
        // which is MB.
        var decimals = Convert.ToInt32(Math.Floor(Math.Log(byteCount, 1024)));
        return Suffix[decimals];
    }

    private static double GetRoundedBytes(long byteCount)
    {
        if (byteCount == 0)
        {
            return 0;
        }

        var decimals = Convert.ToInt32(Math.Floor(Math.Log(byteCount, 1024)));
        // Dividing by the same power of 1024 gives the matching number, for example 5,000,000
        // bytes becomes 4.77 (MB).
        return Math.Round(byteCount / Math.Pow(1024, decimals), 2);
    }
}
