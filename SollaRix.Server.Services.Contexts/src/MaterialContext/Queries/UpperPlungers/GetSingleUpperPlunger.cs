/*
 * Looks up one upper plunger by its response id in the read model and returns null when none
 * matches; the lookup runs synchronously and is wrapped in an already completed task.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.UpperPlungers;

public class GetSingleUpperPlunger : IHandleSingleQuery<GetSingleQuery, UpperPlunger>
{
    private readonly IReadModelReader<UpperPlunger> _reader;

    public GetSingleUpperPlunger(IReadModelReader<UpperPlunger> reader)
    {
        _reader = reader;
    }

    public Task<UpperPlunger?> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // FirstOrDefault takes the first match, so a duplicate id returns one record instead of
        // throwing.
        return Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
    }
}
