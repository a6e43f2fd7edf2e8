/*
 * Bundles a column length with a double-rounding flag that is off unless passed.
 */
namespace SollaRix.Server.Domain.Measurements.Exports;

public record struct ColumnSettings(int Length, bool RoundDouble = false);
