/*
 * Looks up one electrode in the read model by its response id.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

public class GetSingleElectrode : IHandleSingleQuery<GetSingleQuery, Electrode>
{
    private readonly IReadModelReader<Electrode> _reader;

    public GetSingleElectrode(IReadModelReader<Electrode> reader)
    {
        _reader = reader;
    }

    public Task<Electrode> HandleAsync(GetSingleQuery query, CancellationToken token)
    {
        // Runs synchronously and wraps the row in a completed task; it yields null when no row
        // matches and the first row if several do.
        return Task.FromResult(_reader.Get().Where(item => item.ResponseId == query.ResponseId).FirstOrDefault());
    }
}
