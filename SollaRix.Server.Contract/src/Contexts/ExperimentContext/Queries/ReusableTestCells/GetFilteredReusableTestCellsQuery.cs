using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;

/// <summary>
/// Query to filter reusable test cells.
/// </summary>
public class GetFilteredReusableTestCellsQuery : GetFilteredQuery
{
    /// <summary>
    /// Filter for testCell state.
    /// </summary>
    public TestCellStateEnum? State { get; set; }

    /// <summary>
    /// Filter for testCell type.
    /// </summary>
    public string? Type { get; set; }
}
