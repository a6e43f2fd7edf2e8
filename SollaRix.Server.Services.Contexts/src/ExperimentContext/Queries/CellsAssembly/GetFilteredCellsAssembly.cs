/*
 * Serves a paged list of cell assembly rows for one cell group of one experiment, optionally
 * narrowed by a tag filter. Both branches pass the query, CellTag as key selector, a predicate and
 * the token to the reader's GetResponseAsync, which builds the page.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssembly;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsAssembly;

public class GetFilteredCellsAssembly : IHandlePagedQuery<GetCellAssemblyFilteredQuery, CellAssembly>
{
    private readonly IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> _reader;

    public GetFilteredCellsAssembly(IReadModelReader<Contract.Contexts.ExperimentContext.Queries.CellsAssembly.CellAssembly> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<CellAssembly>> HandleAsync(GetCellAssemblyFilteredQuery query, CancellationToken token)
    {
        PagedQueryResponse<CellAssembly> response;
        // A null or empty filter takes the unfiltered branch. Otherwise tags are matched
        // case-insensitively by substring after lowering both sides, so filter "ab" matches tag
        // "Cell-AB2".
        if (!string.IsNullOrEmpty(query.Filter))
        {
            response = await _reader.GetResponseAsync(query, item => item.CellTag,
                    item => item.ExperimentId == query.ExperimentId && item.CellGroupId == query.CellGroupId && item.CellTag.ToLower().Contains(query.Filter.ToLower()),
                    token)
                .ConfigureAwait(false);
        }
        else
        {
            response = await _reader.GetResponseAsync(query, item => item.CellTag,
                    item => item.ExperimentId == query.ExperimentId && item.CellGroupId == query.CellGroupId,
                    token)
                .ConfigureAwait(false);
        }

        return response;
    }
}
