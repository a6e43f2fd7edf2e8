/*
 * Checks a root password against a device's live controller connection and returns the
 * controller's answer as a password-valid response for that device. A device with no open
 * connection gets an exception instead of a false result, so callers can tell "wrong password"
 * apart from "device unreachable".
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceUpdate;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceUpdate
{
    public class GetDevicePasswordNecessaryQuery : IHandleSingleQuery<PasswordValidQuery, DevicePasswordValidResponse>
    {
        private readonly IControllerCollection _controllerCollection;

        public GetDevicePasswordNecessaryQuery(IControllerCollection controllerCollection)
        {
            _controllerCollection = controllerCollection;
        }

        public async Task<DevicePasswordValidResponse> HandleAsync(PasswordValidQuery query, CancellationToken token)
        {
            // The connection collection is asked for the current connection by device id; a null
            // result means the device is not connected right now.
            var connection = _controllerCollection.GetConnection(query.DeviceId);
            if (connection != null)
            {
                var result = await connection.PerformUpdateControllerPasswordValidAsync(query.RootPassword)
                    .ConfigureAwait(false);

                // The controller's boolean goes into PasswordValid, and the response carries the
                // queried device id and a fixed 0.
                return new DevicePasswordValidResponse(query.DeviceId, 0) { PasswordValid = result };
            }

            throw new Exception("No connection for device " + query.DeviceId);
        }
    }
}
