/*
 * Looks up one sealing ring in the read model by response id and returns it in a completed task.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.SealingRings;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetSingleSealingRing : IHandleSingleQuery<GetSingleQuery, SealingRing>
{
    private readonly IReadModelReader<SealingRing> _reader;

    public GetSingleSealingRing(IReadModelReader<SealingRing> reader) => _reader = reader;

    /// <summary>
    /// FirstOrDefault gives null for an unknown id instead of throwing, and the token is not
    /// consulted.
    /// </summary>
    public Task<SealingRing> HandleAsync(GetSingleQuery query, CancellationToken token) => Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
}
