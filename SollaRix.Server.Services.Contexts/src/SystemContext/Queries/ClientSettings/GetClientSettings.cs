/*
 * Answers a single-item query with the client settings entry from the read model.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

public class GetClientSettings : IHandleSingleQuery<GetSingleQuery, ClientSettings>
{
    private readonly IReadModelReader<ClientSettings> _reader;

    public GetClientSettings(IReadModelReader<ClientSettings> reader)
    {
        _reader = reader;
    }

    public Task<ClientSettings> HandleAsync(GetSingleQuery query,
        CancellationToken token)
    {
        // Single throws unless exactly one entry has the fixed ClientSettingsId, so that entry
        // must already be projected; the query and token are not used.
        return Task.FromResult(_reader.Get().Single(item => item.ResponseId == SystemContextConstants.ClientSettingsId));
    }
}
