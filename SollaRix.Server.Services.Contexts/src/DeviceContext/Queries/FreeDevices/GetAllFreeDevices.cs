/*
 * Answers paged queries over the free-device records, always sorted by device name. When a filter
 * is given, only devices whose name contains it, ignoring case, are returned; otherwise all
 * records are paged.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.FreeDevices;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.FreeDevices
{
    public class GetAllFreeDevices : IHandlePagedQuery<GetFilteredQuery, FreeDevice>
    {
        private readonly IReadModelReader<FreeDevice> _reader;

        public GetAllFreeDevices(IReadModelReader<FreeDevice> reader)
        {
            _reader = reader;
        }


        public async Task<PagedQueryResponse<FreeDevice>> HandleAsync(GetFilteredQuery query, CancellationToken token)
        {
            // A null or empty filter skips filtering completely, so every record is paged.
            if (!string.IsNullOrEmpty(query.Filter))
            {
                // Both the name and the filter are lowercased before the Contains check; for
                // example, the filter "Pump" matches "main pump 2".
                return await _reader.GetResponseAsync(query,
                    item => item.DeviceName,
                    item => item.DeviceName.ToLower().Contains(query.Filter.ToLower()),
                    token).ConfigureAwait(false);
            }

            return await _reader.GetResponseAsync(query, item => item.DeviceName, token)
                .ConfigureAwait(false);
        }
    }
}
