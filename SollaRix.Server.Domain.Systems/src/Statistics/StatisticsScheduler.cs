/*
 * Keeps statistics current with two background loops on the statistics manager. A fast loop calls
 * RefreshAll every 2 seconds. A slow loop runs one initial RefreshAll and then refreshes table
 * sizes and disk usage every 20 seconds. StartAsync launches both without awaiting and returns at
 * once. Errors inside an iteration are logged and the loop goes on, and cancelling the token ends
 * both loops.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Contract.Notifications;
using SollaRix.Server.Domain.Systems.Contract.Statistics;

namespace SollaRix.Server.Domain.Systems.Statistics;

public class StatisticsScheduler : IStatisticsScheduler
{
  private readonly IStatisticsManager _statisticsManager;
  private readonly ILogger<StatisticsScheduler> _logger;
  private const int PollingIntervalMilliseconds = 2000;
  private const int LongPollingIntervalMilliseconds = 20000;

  public StatisticsScheduler(IStatisticsManager statisticsManager, ILogger<StatisticsScheduler> logger)
  {
    _statisticsManager = statisticsManager;
    _logger = logger;
  }

  public Task StartAsync(CancellationToken cancellationToken)
  {
    StartLoopAsync(cancellationToken).DoNotWaitForLongRunning(_logger, "statistics scheduler loop");
    StartLongLoopAsync(cancellationToken).DoNotWaitForLongRunning(_logger, "statistics scheduler long loop");

    return Task.CompletedTask;
  }

  private async Task StartLoopAsync(CancellationToken cancellationToken)
  {
    // Awaiting a short delay makes the rest of the loop run asynchronously, so StartAsync does not
    // block on the first refresh.
    await Task.Delay(1, cancellationToken).ConfigureAwait(false);
    while (!cancellationToken.IsCancellationRequested)
    {
      try
      {
        _statisticsManager.RefreshAll();
      }
      catch (Exception e)
      {
        _logger.LogError(e, $"error in {nameof(StartLoopAsync)} loop");
        // in case of errors log them but do not stop the task
        await Task.Delay(LongPollingIntervalMilliseconds, cancellationToken).ConfigureAwait(false);
      }

      // Cancelling during a delay throws out of the loop instead of reaching the while check.
      await Task.Delay(PollingIntervalMilliseconds, cancellationToken).ConfigureAwait(false);
    }
  }

  private async Task StartLongLoopAsync(CancellationToken cancellationToken)
  {
    await Task.Delay(1, cancellationToken).ConfigureAwait(false);
    // This first full refresh is only logged on error, so the long loop still starts.
    try
    {
      _statisticsManager.RefreshAll();
    }
    catch (Exception e)
    {
      _logger.LogError(e, $"error in {nameof(StartLongLoopAsync)} initial refresh");
    }
    while (!cancellationToken.IsCancellationRequested)
    {
      try
      {
        // If RefreshTableSizes throws, the disk usage update is skipped for that round.
        _statisticsManager.RefreshTableSizes();
        await _statisticsManager.UpdateDiskUsageAsync().ConfigureAwait(false);
      }
      catch (Exception e)
      {
        _logger.LogError(e, $"error in {nameof(StartLongLoopAsync)} loop");
      }

      await Task.Delay(LongPollingIntervalMilliseconds, cancellationToken).ConfigureAwait(false);
    }
  }
}
