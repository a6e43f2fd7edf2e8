/*
 * Serves paged test cell queries from the test cell read model: FilterTestCells builds one
 * predicate from the optional state, type and text, and both handlers pass it to GetResponseAsync
 * with CellTag as the key selector. The cell group handler also requires a matching experiment id
 * and cell group id.
 */
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.TestCells;

/// <summary>
/// Answers the paged test cell lists of the master data: all test cells, or those of one cell
/// group, each narrowed by state, type name and the filter text (cell tag, experiment or cell group name).
/// </summary>
public class GetFilteredTestCells :
    IHandlePagedQuery<GetFilteredTestCellQuery, TestCell>,
    IHandlePagedQuery<GetFilteredTestCellsInCellGroupQuery, TestCell>
{
    private readonly IReadModelReader<TestCell> _testCellReader;

    public GetFilteredTestCells(IReadModelReader<TestCell> testCellReader)
    {
        _testCellReader = testCellReader;
    }

    public Task<PagedQueryResponse<TestCell>> HandleAsync(GetFilteredTestCellQuery query, CancellationToken token)
    {
        var filter = FilterTestCells(query.Filter, query.State, query.Type);
        return _testCellReader.GetResponseAsync(query, item => item.CellTag, filter, token);
    }

    public Task<PagedQueryResponse<TestCell>> HandleAsync(GetFilteredTestCellsInCellGroupQuery query, CancellationToken token)
    {
        var filter = FilterTestCells(query.Filter, query.State, query.Type);
        var experimentId = query.ExperimentId;
        var cellGroupId = query.CellGroupId;
        // The filter expression is compiled into a delegate so the second lambda can call it after
        // the experiment and cell group ids match.
        var inCellGroup = filter.Compile();
        return _testCellReader.GetResponseAsync(query, item => item.CellTag,
            item => item.ExperimentId == experimentId && item.CellGroupId == cellGroupId && inCellGroup(item), token);
    }

    private static Expression<Func<TestCell, bool>> FilterTestCells(string? text, TestCellStateEnum? state, string? type)
    {
        // The text is lowered once and each field is lowered too, with null fields treated as
        // empty, so matching ignores case: text "AB" matches cell tag "xabc".
        var lowerText = text?.ToLower();
        // A null state or an empty type sets no condition, and an empty text accepts every cell,
        // so passing null for all three returns every test cell.
        return item => (state == null || item.TestCellStateEnum == state)
                       && (string.IsNullOrEmpty(type) || item.TypeName == type)
                       && (string.IsNullOrEmpty(lowerText)
                           || (item.CellTag ?? "").ToLower().Contains(lowerText)
                           || (item.ExperimentName ?? "").ToLower().Contains(lowerText)
                           || (item.CellGroupName ?? "").ToLower().Contains(lowerText));
    }
}
