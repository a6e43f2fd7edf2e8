/*
 * Looks up a single electrolyte in the read model by the response id given in the query.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrolytes;

public class GetSingleElectrolyte : IHandleSingleQuery<GetSingleQuery, Electrolyte>
{
    private readonly IReadModelReader<Electrolyte> _reader;

    public GetSingleElectrolyte(IReadModelReader<Electrolyte> reader)
    {
        _reader = reader;
    }

    public Task<Electrolyte> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // The lookup completes synchronously and is wrapped in a finished task; it returns null
        // when nothing matches and the first row when several share the id.
        return Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
    }
}
