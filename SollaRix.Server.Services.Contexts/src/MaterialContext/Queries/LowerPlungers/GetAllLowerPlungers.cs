/*
 * Answers paged queries for lower plungers, sorted by matchcode. With a non-empty filter, a
 * plunger is kept when its matchcode, its description or the name of its stored material type
 * contains the filter, compared after lowercasing both sides.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetAllLowerPlungers : IHandlePagedQuery<GetFilteredQuery, LowerPlunger>
{
    private readonly IReadModelReader<LowerPlunger> _reader;

    public GetAllLowerPlungers(IReadModelReader<LowerPlunger> reader) => _reader = reader;

    public async Task<PagedQueryResponse<LowerPlunger>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        if (!string.IsNullOrEmpty(query.Filter))
            return await _reader.GetResponseAsync(query, item => item.Matchcode, item => item.Matchcode.ToLower().Contains(query.Filter.ToLower())
                || item.Description.ToLower().Contains(query.Filter.ToLower())
                || item.MaterialType.Name.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);

        return await _reader.GetResponseAsync(query, item => item.Matchcode, token).ConfigureAwait(false);
    }
}
