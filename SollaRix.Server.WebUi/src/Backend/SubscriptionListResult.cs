/*
 * Wraps an item array with an optional total count and initial loading and server-processing
 * durations.
 */
namespace SollaRix.Server.WebUi.Backend;

public sealed record class SubscriptionListResult<TModel>(TModel[] Items)
{
    public long? TotalCount { get; set; }

    public TimeSpan? InitialLoadingTime { get; set; }

    public TimeSpan? InitialServerProcessingTime { get; set; }
}
