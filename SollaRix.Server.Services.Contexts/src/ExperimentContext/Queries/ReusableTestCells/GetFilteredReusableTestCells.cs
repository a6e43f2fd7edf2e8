using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ReusableTestCells;

/// <summary>
/// Answers the paged list of all reusable test cells, narrowed by state and the filter text (cell
/// tag, experiment or cell group name); the read model holds no type name to narrow by.
/// </summary>
public class GetFilteredReusableTestCells : IHandlePagedQuery<GetFilteredReusableTestCellsQuery, ReusableTestCell>
{
    private readonly IReadModelReader<ReusableTestCell> _reusableCellsReader;

    public GetFilteredReusableTestCells(IReadModelReader<ReusableTestCell> reusableCellsReader)
    {
        _reusableCellsReader = reusableCellsReader;
    }

    public Task<PagedQueryResponse<ReusableTestCell>> HandleAsync(GetFilteredReusableTestCellsQuery query, CancellationToken token)
    {
        var state = query.State;
        var text = query.Filter?.ToLower();
        return _reusableCellsReader.GetResponseAsync(query,
            item => item.ExperimentName,
            item => item.CellGroupName,
            item => (state == null || item.TestCellStateEnum == state)
                    && (string.IsNullOrEmpty(text)
                        || (item.CellTag ?? "").ToLower().Contains(text)
                        || (item.ExperimentName ?? "").ToLower().Contains(text)
                        || (item.CellGroupName ?? "").ToLower().Contains(text)),
            token);
    }
}
