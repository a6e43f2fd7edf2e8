/*
 * Looks up one script in the script read model by its response id, returning null when none
 * matches.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Scripts;

public class GetSingleScript : IHandleSingleQuery<GetSingleQuery, Script>
{
    private readonly IReadModelReader<Script> _reader;

    public GetSingleScript(IReadModelReader<Script> reader)
    {
        _reader = reader;
    }

    public Task<Script> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // SingleOrDefault throws if two scripts share the id. The lookup is synchronous and is
        // wrapped in a completed task.
        var response = _reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId);
        return Task.FromResult(response);
    }
}
