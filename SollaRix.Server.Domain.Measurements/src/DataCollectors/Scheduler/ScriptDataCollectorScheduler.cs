/*
 * Gives script data collection its own scheduler type, passing the injected logger unchanged to
 * SplitParallelScheduler.
 */
using SollaRix.Server.Utils.Server.Actors.Scheduling;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Measurements.DataCollectors.Scheduler;

public class ScriptDataCollectorScheduler(ILogger<ScriptDataCollectorScheduler> logger) : SplitParallelScheduler(
    logger
);
