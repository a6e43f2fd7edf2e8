/*
 * Answers paged field list queries from the read model, ordered by name and optionally narrowed by
 * a text filter.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.FieldLists
{
    public class GetFilteredFieldList : IHandlePagedQuery<GetFilteredQuery, FieldList>
    {
        private readonly IReadModelReader<FieldList> _reader;

        public GetFilteredFieldList(IReadModelReader<FieldList> reader)
        {
            _reader = reader;
        }

        public async Task<PagedQueryResponse<FieldList>> HandleAsync(GetFilteredQuery query, CancellationToken token)
        {
            // A null or empty filter skips filtering; otherwise the match is a case-insensitive
            // substring test on Name, so the filter "temp" keeps a list named "MyTemperature".
            return string.IsNullOrEmpty(query.Filter)
                ? await _reader.GetResponseAsync(query, item => item.Name, token).ConfigureAwait(false)
                : await _reader.GetResponseAsync(query, item => item.Name, item => item.Name.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);
        }
    }
}
