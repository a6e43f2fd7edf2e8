/*
 * Answers paged queries over graph read models with Name as the key selector. Both branches
 * exclude graphs whose IsGraphColumnGraph flag is set.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Graphs
{
    public class GetFilteredGraph : IHandlePagedQuery<GetFilteredQuery, Graph>
    {
        private readonly IReadModelReader<Graph> _reader;

        public GetFilteredGraph(IReadModelReader<Graph> reader)
        {
            _reader = reader;
        }

        public async Task<PagedQueryResponse<Graph>> HandleAsync(GetFilteredQuery query, CancellationToken token = default)
        {
            if (!string.IsNullOrEmpty(query.Filter))
            {
                // Filter is matched as a lowered substring of Name, and the flag check still
                // applies: with Filter "ph", a graph named "pH" is returned only if its
                // IsGraphColumnGraph is false.
                return await _reader.GetResponseAsync(query, item => item.Name, item => item.Name.ToLower().Contains(query.Filter.ToLower()) && item.IsGraphColumnGraph == false, token).ConfigureAwait(false);
            }
            else
            {
                return await _reader.GetResponseAsync(query, item => item.Name, item => item.IsGraphColumnGraph == false, token).ConfigureAwait(false);
            }
        }
    }
}
