using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeChannels
{
    /// <summary>
    /// Returns the free-channels record of the device the query names, or null for an unknown id.
    /// </summary>
    public class GetFreeChannels : IHandleSingleQuery<GetSingleQuery, Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels>
    {
        private readonly IReadModelReader<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> _reader;

        public GetFreeChannels(IReadModelReader<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> reader)
        {
            _reader = reader;
        }

        public Task<Contract.Contexts.DeviceContext.Queries.FreeChannels.FreeChannels> HandleAsync(GetSingleQuery query,
            CancellationToken token)
        {
            // The read model holds one record per device, keyed by the device id.
            return Task.FromResult(_reader.Get().FirstOrDefault(item => item.ResponseId == query.ResponseId));
        }
    }
}
