/*
 * Answers paged queries over graph column read models. Both branches use Name as the key selector,
 * and a name predicate is added only when Filter is non-empty.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.GraphColumns;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.GraphColumns
{
    public class GetFilteredGraphCollection : IHandlePagedQuery<GetFilteredQuery, GraphColumn>
    {
        private readonly IReadModelReader<GraphColumn> _reader;

        public GetFilteredGraphCollection(IReadModelReader<GraphColumn> reader)
        {
            _reader = reader;
        }

        public async Task<PagedQueryResponse<GraphColumn>> HandleAsync(GetFilteredQuery query, CancellationToken token = default)
        {
            if (!string.IsNullOrEmpty(query.Filter))
            {
                // Matching is a case-insensitive substring test on lowered strings. For example,
                // Filter "Temp" matches a Name of "Peak temperature" because "temp" occurs in
                // "peak temperature".
                return await _reader.GetResponseAsync(query, item => item.Name, item => item.Name.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);
            }
            else
            {
                // A null or empty Filter takes this branch and applies no predicate.
                return await _reader.GetResponseAsync(query, item => item.Name, token).ConfigureAwait(false);
            }
        }
    }
}
