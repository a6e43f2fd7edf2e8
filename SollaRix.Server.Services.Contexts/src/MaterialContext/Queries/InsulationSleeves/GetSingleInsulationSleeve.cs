/*
 * Looks up a single insulation sleeve in the read model by the response id carried in the query.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.InsulationSleeves;

public class GetSingleInsulationSleeve : IHandleSingleQuery<GetSingleQuery, InsulationSleeve>
{
    private readonly IReadModelReader<InsulationSleeve> _reader;
    
    public GetSingleInsulationSleeve(IReadModelReader<InsulationSleeve> reader)
    {
        _reader = reader;
    }

    public Task<InsulationSleeve> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // Runs synchronously and wraps the row in a completed task; it returns null when no row
        // has the id and the first row when several do.
        return Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault()) ;
    }
}
