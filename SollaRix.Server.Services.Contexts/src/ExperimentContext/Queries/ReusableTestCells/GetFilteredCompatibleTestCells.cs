/*
 * Answers a paged query for reusable test cells by handing the reader the query, selectors for
 * experiment name and cell group name, and a filter that keeps cells whose hash equals the query's
 * hash ignoring case.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ReusableTestCells;

public class
    GetFilteredCompatibleTestCells : IHandlePagedQuery<GetCompatibleTestCellsQuery, ReusableTestCell>
{
    private readonly IReadModelReader<ReusableTestCell> _reusableCellsReader;

    public GetFilteredCompatibleTestCells(IReadModelReader<ReusableTestCell> reusableCellsReader)
    {
        _reusableCellsReader = reusableCellsReader;
    }

    public Task<PagedQueryResponse<ReusableTestCell>> HandleAsync(GetCompatibleTestCellsQuery query,
        CancellationToken token)
    {
        // Both sides are lowered with the invariant culture, so "AB12" and "ab12" count as the
        // same hash whatever the server culture is.
        return _reusableCellsReader.GetResponseAsync(query,
            item => item.ExperimentName,
            item => item.CellGroupName,
            item =>item.Hash.ToLowerInvariant() == query.Hash.ToLowerInvariant(),
            token);
    }
}
