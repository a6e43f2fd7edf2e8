/*
 * Answers paged electrode list queries from the read model, optionally narrowed by a text filter.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

public class GetAllElectrodes : IHandlePagedQuery<GetFilteredQuery, Electrode>
{
    private readonly IReadModelReader<Electrode> _reader;

    public GetAllElectrodes(IReadModelReader<Electrode> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<Electrode>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        if(!string.IsNullOrEmpty(query.Filter))
        {
            // Matches a substring on matchcode or description regardless of case: filter "CU"
            // lowers to "cu" and matches matchcode "Cu-12". A null or empty filter takes the
            // unfiltered branch, and both branches pass Matchcode as the key selector.
            return await _reader.GetResponseAsync(query, item => item.Matchcode, item => item.Matchcode.ToLower().Contains(query.Filter.ToLower()) || item.Description.ToLower().Contains(query.Filter.ToLower()), token).ConfigureAwait(false);
        }
        else
        {
            return await _reader.GetResponseAsync(query, item => item.Matchcode, token).ConfigureAwait(false);
        }
    }
}
