/*
 * Answers paged cell-group queries by handing the read-model reader the query, a name selector and
 * a match predicate built from the query's ResponseId and optional Filter.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CellsGroups
{
    public class GetFilteredCellGroup : IHandlePagedQuery<GetFilteredQueryByResponseId, CellGroup>
    {
        private readonly IReadModelReader<CellGroup> _reader;


        public GetFilteredCellGroup(IReadModelReader<CellGroup> reader)
        {
            _reader = reader;
        }
            

        public async Task<PagedQueryResponse<CellGroup>> HandleAsync(GetFilteredQueryByResponseId query, CancellationToken token)
        {
            // A null or empty Filter only keeps items whose ExperimentId equals query.ResponseId;
            // otherwise both name and filter are lower-cased first, so filter "ab" also matches
            // the name "XAbY".
            return (string.IsNullOrEmpty(query.Filter))
                ? await _reader.GetResponseAsync<CellGroup, string>(query,
                        item => item.Name,
                        item => item.ExperimentId == query.ResponseId,
                        token)
                    .ConfigureAwait(false)
                : await _reader.GetResponseAsync<CellGroup, string>(query,
                        item => item.Name,
                        item => item.ExperimentId == query.ResponseId && item.Name.ToLower().Contains(query.Filter.ToLower()),
                        token)
                    .ConfigureAwait(false);
        }
    }
}
