using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Utils.Common.Extensions;

public static class TaskExtensions
{
    /// <summary>
    /// Lets the task run on without awaiting it; a failure is logged with the description instead
    /// of being lost.
    /// </summary>
    public static void DoNotWait(this Task task, ILogger logger, string description = "background task")
    {
        task.ContinueWith(t => logger.LogError(t.Exception, "Unhandled exception while {Description}", description),
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
    }

    /// <summary>
    /// Lets a long running loop run on without awaiting it; a failure is logged like DoNotWait.
    /// </summary>
    public static void DoNotWaitForLongRunning(this Task task, ILogger logger, string description)
        => task.DoNotWait(logger, description);
}
