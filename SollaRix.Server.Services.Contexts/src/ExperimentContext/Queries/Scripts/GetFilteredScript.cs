/*
 * Serves a paged list of scripts from the script read model. When a filter text is given, it keeps
 * only the scripts whose name or description contains that text, ignoring case.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Scripts;

public class GetFilteredScript : IHandlePagedQuery<GetFilteredQuery, Script>
{
    private readonly IReadModelReader<Script> _reader;

    public GetFilteredScript(IReadModelReader<Script> reader)
    {
        _reader = reader;
    }

    public async Task<PagedQueryResponse<Script>> HandleAsync(GetFilteredQuery query, CancellationToken token)
    {
        // An empty or null filter takes the two-selector overload, so no predicate is applied.
        // Otherwise both the candidate fields and the filter are lowercased before Contains, so
        // "Temp" matches a script named "tempCycle" or one whose description holds "TEMP".
        return string.IsNullOrEmpty(query.Filter)
                   ? await _reader.GetResponseAsync(query, item => item.Name, token).ConfigureAwait(false)
                   : await _reader.GetResponseAsync(query,
                                              item => item.Name,
                                              item => item.Name.ToLower().Contains(query.Filter.ToLower()) ||
                                                      item.Description.ToLower().Contains(query.Filter.ToLower()),
                                              token).ConfigureAwait(false);
    }
}
