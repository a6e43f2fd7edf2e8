/*
 * Lets a caller start a task without awaiting it, while still observing any failure so that it is
 * logged.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Contract.Extensions
{
    public static class TaskExtensions
    {
        public static void DoNotWait(this Task task, ILogger logger)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    // The exception is logged and not rethrown, and the caller has already
                    // returned.
                    await task.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error was not awaited");
                }
            });
        }
    }
}
