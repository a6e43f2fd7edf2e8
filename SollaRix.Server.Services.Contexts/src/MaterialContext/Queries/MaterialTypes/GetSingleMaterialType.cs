/*
 * Returns one material type from the read model by response id, wrapped in a completed task since
 * the lookup is synchronous.
 */
namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using System.Threading;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetSingleMaterialType : IHandleSingleQuery<GetSingleQuery, MaterialType>
{
    private readonly IReadModelReader<MaterialType> _reader;

    public GetSingleMaterialType(IReadModelReader<MaterialType> reader) => _reader = reader;

    /// <summary>
    /// An id with no match gives null rather than an exception.
    /// </summary>
    public Task<MaterialType> HandleAsync(GetSingleQuery query, CancellationToken token) => Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
}
