/*
 * Answers paged queries for insulation sleeves from the read model, sorted by matchcode in both
 * branches. With a filter, only sleeves whose matchcode or description contains it are kept,
 * compared after lowercasing both sides.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetAllInsulationSleeves : IHandlePagedQuery<GetFilteredQuery, InsulationSleeve>
{
    private readonly IReadModelReader<InsulationSleeve> _reader;

    public GetAllInsulationSleeves(IReadModelReader<InsulationSleeve> reader) => _reader = reader;

    public async Task<PagedQueryResponse<InsulationSleeve>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // A null filter would throw at query.Filter.ToLower(), so null and empty both take the
        // unfiltered path and page over every sleeve.
        if (!string.IsNullOrEmpty(query.Filter))
            return await _reader.GetResponseAsync(query, item => item.Matchcode, item => item.Matchcode.ToLower().Contains(query.Filter.ToLower())
                || item.Description.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);

        return await _reader.GetResponseAsync(query, item => item.Matchcode, token).ConfigureAwait(false);
    }
}
