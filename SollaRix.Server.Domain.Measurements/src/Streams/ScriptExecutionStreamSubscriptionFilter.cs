/*
 * Immutable record holding a field name, a required start value and an optional end value; records
 * with equal values compare equal.
 */
namespace SollaRix.Server.Domain.Measurements.Streams;

public record ScriptExecutionStreamSubscriptionFilter(
    string FieldName,
    double FieldValueFrom,
    double? FieldValueTo);
