/*
 * Request shapes for filtered test-cell lookups: one across all test cells, and one narrowed to a
 * single experiment and cell group, both adding optional state and type fields.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;

public class GetFilteredTestCellQuery : GetFilteredQuery
{
    public TestCellStateEnum? State { get; set; }
    public string Type { get; set; }
}

public class GetFilteredTestCellsInCellGroupQuery : GetFilteredQuery
{
    public Guid ExperimentId { get; set; }

    public Guid CellGroupId { get; set; }

    /// <summary>
    /// Nullable, so a request may leave the state unset, unlike the two Guid identifiers above.
    /// </summary>
    public TestCellStateEnum? State { get; set; }
    public string Type { get; set; }
}
