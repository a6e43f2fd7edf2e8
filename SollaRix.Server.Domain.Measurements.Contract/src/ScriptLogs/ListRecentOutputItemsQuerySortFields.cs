/*
 * Sort fields for recent output item queries; LineNumber is the only member.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

public enum ListRecentOutputItemsQuerySortFields
{
    LineNumber,
}
