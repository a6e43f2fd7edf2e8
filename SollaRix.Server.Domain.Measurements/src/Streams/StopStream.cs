/*
 * Value-type record wrapping a single subscription, shaped like StartStream but a distinct type,
 * so the two never compare equal.
 */
namespace SollaRix.Server.Domain.Measurements.Streams;

public record struct StopStream(ScriptExecutionStreamSubscription Subscription);
