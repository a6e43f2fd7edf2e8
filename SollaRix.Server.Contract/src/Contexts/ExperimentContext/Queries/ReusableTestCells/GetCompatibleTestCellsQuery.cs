using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;

/// <summary>
/// Query to filter compatible testCells
/// </summary>
public class GetCompatibleTestCellsQuery : GetFilteredQuery
{
    /// <summary>
    /// Hash for comparison.
    /// </summary>
    public string Hash { get; set; }
}
