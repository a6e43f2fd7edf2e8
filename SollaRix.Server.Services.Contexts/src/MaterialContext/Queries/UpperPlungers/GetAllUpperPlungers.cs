/*
 * Answers paged list queries for upper plungers by passing the query to the read model reader with
 * matchcode as the sort key. When a filter text is given, it also passes a predicate that keeps
 * items whose matchcode, description or material type name contains that text.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;

public class GetAllUpperPlungers : IHandlePagedQuery<GetFilteredQuery, UpperPlunger>
{
    private readonly IReadModelReader<UpperPlunger> _reader;

    public GetAllUpperPlungers(IReadModelReader<UpperPlunger> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<UpperPlunger>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // A null or empty filter uses the overload without a predicate, so the filter text is
        // never lowercased when it is absent.
        if (string.IsNullOrEmpty(query.Filter))
            return await _reader.GetResponseAsync(query,
                item => item.Matchcode, token).ConfigureAwait(false);

        return await _reader.GetResponseAsync(query,
            item => item.Matchcode,
            item => item.Matchcode.ToLower().Contains(query.Filter.ToLower()) ||
                    item.Description.ToLower().Contains(query.Filter.ToLower()) ||
                    item.MaterialType.Name.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);
    }
}
