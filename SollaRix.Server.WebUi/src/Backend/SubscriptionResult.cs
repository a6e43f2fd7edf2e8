/*
 * Wraps one item with optional initial loading and server-processing durations.
 */
namespace SollaRix.Server.WebUi.Backend;

public sealed record class SubscriptionResult<TModel>(TModel Item)
{
    public TimeSpan? InitialLoadingTime { get; set; }

    public TimeSpan? InitialServerProcessingTime { get; set; }
}
