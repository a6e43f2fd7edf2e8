/*
 * Measurement value kinds: text, decimal, integer or timespan.
 */
namespace SollaRix.Server.Contract.Infrastructure.Streams.Events;

public enum MeasurementValueType
{
    Text,
    Decimal,
    Integer,
    Timespan
}
