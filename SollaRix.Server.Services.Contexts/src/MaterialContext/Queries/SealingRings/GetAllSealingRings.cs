/*
 * Answers paged queries for sealing rings sorted by matchcode, keeping only rings whose matchcode
 * or description contains a non-empty filter after both sides are lowercased.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetAllSealingRings : IHandlePagedQuery<GetFilteredQuery, SealingRing>
{
    private readonly IReadModelReader<SealingRing> _reader;

    public GetAllSealingRings(IReadModelReader<SealingRing> reader) => _reader = reader;

    public async Task<PagedQueryResponse<SealingRing>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // For example, the filter "AB" becomes "ab" and keeps a ring with matchcode "xab-1".
        if (!string.IsNullOrEmpty(query.Filter))
            return await _reader.GetResponseAsync(query, item => item.Matchcode, item => item.Matchcode.ToLower().Contains(query.Filter.ToLower()) || item.Description.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);

        return await _reader.GetResponseAsync(query, item => item.Matchcode, token).ConfigureAwait(false);
    }
}
