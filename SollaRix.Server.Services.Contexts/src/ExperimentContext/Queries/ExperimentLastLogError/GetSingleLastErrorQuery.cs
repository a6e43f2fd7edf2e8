/*
 * Returns the last visible error stored for the requested measurement id, or null when none is
 * stored; SingleOrDefault throws if more than one entry shares that id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentLastLogError;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.ExperimentLastLogError;

public class GetSingleLastErrorQuery : IHandleSingleQuery<GetSingleQuery, LastErrorResponse>
{
    private readonly IReadModelReader<LastErrorResponse> _reader;

    public GetSingleLastErrorQuery(IReadModelReader<LastErrorResponse> reader) => _reader = reader;

    public Task<LastErrorResponse> HandleAsync(GetSingleQuery query, CancellationToken token)
        => Task.FromResult(_reader.Get().SingleOrDefault(item => item.ResponseId == query.ResponseId));
}
