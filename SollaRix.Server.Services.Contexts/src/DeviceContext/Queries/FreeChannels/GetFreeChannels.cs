using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeChannels;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeChannels
{
    /// <summary>
    /// Returns the one free-channels record in the read model.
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
            // Single ignores the query and throws unless exactly one record exists. More than one
            // DeviceCreated event therefore makes every call fail.
            return Task.FromResult(_reader.Get().Single());
        }
    }
}
