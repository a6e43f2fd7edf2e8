using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellBuilds;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellBuilds;

/// <summary>
/// Answers the paged list of cell builds, narrowed by state, type name and the filter text (cell
/// tag, tags, experiment or cell group name), ordered by cell tag and build number.
/// </summary>
public class GetFilteredCellBuilds : IHandlePagedQuery<GetFilteredCellBuildQuery, CellBuild>
{
    private readonly IReadModelReader<CellBuild> _cellBuildReader;

    public GetFilteredCellBuilds(IReadModelReader<CellBuild> cellBuildReader)
    {
        _cellBuildReader = cellBuildReader;
    }

    public Task<PagedQueryResponse<CellBuild>> HandleAsync(GetFilteredCellBuildQuery query, CancellationToken token)
    {
        var state = query.State;
        var type = query.Type;
        var text = query.Filter?.ToLower();
        return _cellBuildReader.GetResponseAsync(query,
            item => item.CellTag,
            item => (state == null || item.CellBuildStateEnum == state)
                    && (string.IsNullOrEmpty(type) || item.TypeName == type)
                    && (string.IsNullOrEmpty(text)
                        || (item.CellTag ?? "").ToLower().Contains(text)
                        || (item.Tags ?? "").ToLower().Contains(text)
                        || (item.ExperimentName ?? "").ToLower().Contains(text)
                        || (item.CellGroupName ?? "").ToLower().Contains(text)),
            token);
    }
}
