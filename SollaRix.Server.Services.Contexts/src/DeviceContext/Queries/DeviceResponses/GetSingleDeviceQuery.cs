/*
 * Looks up one device by id in the DeviceInfo read model and returns it with its current
 * connection state, or null when no row matches.
 */
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses
{
    public class GetSingleDeviceQuery : IHandleSingleQuery<GetSingleQuery, DeviceResponse>
    {
        private readonly IReadModelReader<DeviceInfo> _reader;
        private readonly IControllerCollection _controllerCollection;

        public GetSingleDeviceQuery(
            IReadModelReader<DeviceInfo> reader,
            IControllerCollection controllerCollection)
        {
            _reader = reader;
            _controllerCollection = controllerCollection;
        }

        public Task<DeviceResponse> HandleAsync(GetSingleQuery query, CancellationToken token)
        {
            // FirstOrDefault takes the first row with that ResponseId, so more than one matching
            // row does not raise an error here.
            var info = _reader.Get().FirstOrDefault(item => item.ResponseId == query.ResponseId);

            if (info == null)
            {
                // A missing device yields a completed task with a null result rather than an
                // exception, so callers must check for null.
                return Task.FromResult<DeviceResponse>(null);
            }

            var state = DeviceInfoHelpers.ParseToDeviceState(_controllerCollection.GetConnection(info.ResponseId));

            // The response id and version come from the stored device, so repeated calls for the
            // same device return the same id.
            return Task.FromResult(new DeviceResponse(info.ResponseId, info.VersionNumber)
            {
                Device = info,
                State = state
            });
        }
    }
}
