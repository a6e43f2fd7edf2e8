/*
 * Returns the last-error read model whose ResponseId equals the query's, wrapped in a completed
 * task. When no entry matches, FirstOrDefault yields the type's default value.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentLastLogError;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public class GetSingleErrorStreamLog : IHandleSingleQuery<GetSingleQuery, LastErrorResponse>
{
    private readonly IReadModelReader<LastErrorResponse> _reader;

    public GetSingleErrorStreamLog(IReadModelReader<LastErrorResponse> reader)
    {
        _reader = reader;
    }

    public Task<LastErrorResponse> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        return Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
    }
}
