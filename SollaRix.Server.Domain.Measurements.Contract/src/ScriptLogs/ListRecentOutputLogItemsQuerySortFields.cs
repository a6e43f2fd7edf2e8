/*
 * Sort fields for recent output log item queries; LineNumber is the only member.
 */
using System.Collections.Immutable;
using SollaRix.Server.Utils.Common;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

public enum ListRecentOutputLogItemsQuerySortFields
{
    LineNumber,
}
