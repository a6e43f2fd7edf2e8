/*
 * Record with no fields, so its type alone is the message, kept distinct from FlushLongTimer.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;
public record FlushTimer();
