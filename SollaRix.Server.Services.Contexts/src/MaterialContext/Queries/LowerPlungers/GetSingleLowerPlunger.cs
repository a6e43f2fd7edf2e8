/*
 * Looks up one lower plunger in the read model by response id and returns it in a completed task.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.LowerPlungers;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetSingleLowerPlunger : IHandleSingleQuery<GetSingleQuery, LowerPlunger>
{
    private readonly IReadModelReader<LowerPlunger> _reader;

    public GetSingleLowerPlunger(IReadModelReader<LowerPlunger> reader) => _reader = reader;

    /// <summary>
    /// Where plus FirstOrDefault gives null for an unknown id instead of throwing, and the token is
    /// not consulted.
    /// </summary>
    public Task<LowerPlunger> HandleAsync(GetSingleQuery query, CancellationToken token) => Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
}
