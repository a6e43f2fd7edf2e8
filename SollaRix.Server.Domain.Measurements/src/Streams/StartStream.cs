/*
 * Value-type record wrapping a single subscription; two instances are equal when their
 * subscriptions compare equal.
 */
namespace SollaRix.Server.Domain.Measurements.Streams;

public record struct StartStream(ScriptExecutionStreamSubscription Subscription);
