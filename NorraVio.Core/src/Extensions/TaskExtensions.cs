using Microsoft.Extensions.Logging;

namespace NorraVio.Core.Extensions;

public static class TaskExtensions
{
    /// <summary>
    /// Lets the task run on without waiting for it; a failure is logged with the given description
    /// instead of being lost.
    /// </summary>
    public static void DoNotWait(this Task task, ILogger logger, string description)
    {
        task.ContinueWith(t => logger.LogError(t.Exception, "Failed: {Description}", description),
            TaskContinuationOptions.OnlyOnFaulted);
    }

    public static void DoNotWait(this ValueTask task, ILogger logger, string description)
    {
        task.AsTask().DoNotWait(logger, description);
    }

    public static void DoNotWait<T>(this ValueTask<T> task, ILogger logger, string description)
    {
        task.AsTask().DoNotWait(logger, description);
    }

    /// <summary>
    /// Lets the task run on without waiting for it; a failure is handed to onError.
    /// </summary>
    public static void DoNotWait(this Task task, Action<Exception> onError)
    {
        task.ContinueWith(t => onError(t.Exception!.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
    }
}
