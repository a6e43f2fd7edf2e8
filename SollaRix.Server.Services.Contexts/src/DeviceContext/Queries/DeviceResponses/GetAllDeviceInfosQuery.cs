/*
 * Answers a filtered, paged request for devices. It reads DeviceInfo rows, optionally narrowed by
 * a text filter, and stamps each with the controller target version. It then wraps each row in a
 * DeviceResponse whose State comes from the device's live controller connection, copying the
 * paging figures unchanged from the read-model result.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceResponses;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Tools;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Queries.DeviceResponses
{
    public class GetAllDeviceInfosQuery : IHandlePagedQuery<GetFilteredQuery, DeviceResponse>
    {
        private readonly IReadModelReader<DeviceInfo> _reader;
        private readonly IControllerCollection _controllerCollection;
        private readonly IVersionNumber _versionNumber;

        public GetAllDeviceInfosQuery(
            IReadModelReader<DeviceInfo> reader,
            IControllerCollection controllerCollection,
            IVersionNumber versionNumber)
        {
            _reader = reader;
            _controllerCollection = controllerCollection;
            _versionNumber = versionNumber;
        }


        public async Task<PagedQueryResponse<DeviceResponse>> HandleAsync(GetFilteredQuery query, CancellationToken token)
        {
            PagedQueryResponse<DeviceInfo> results;

            // A null or empty filter returns all rows; otherwise matching is a case-insensitive
            // substring test on the device name or the connection setting, so the filter "lab"
            // matches a device named "Lab-02" or one whose setting contains "LAB".
            if (!string.IsNullOrEmpty(query.Filter))
            {
                results = await _reader.GetResponseAsync(
                    query,
                    item => item.DeviceName,
                    item => item.DeviceName.ToLower().Contains(query.Filter.ToLower()) || item.ConnectionSetting.ToLower().Contains(query.Filter.ToLower()),
                    token).ConfigureAwait(false);
            }
            else
            {
                results = await _reader.GetResponseAsync(query, item => item.DeviceName, token).ConfigureAwait(false);
            }


            foreach(var response in results.Responses)
            {
                // The target version is written onto the DeviceInfo objects themselves before they
                // are wrapped, so each returned Device carries the value IVersionNumber gives at
                // query time.
                response.ControllerTargetVersion = _versionNumber.GetControllerTargetVersionNumber();
            }

            return new PagedQueryResponse<DeviceResponse>
            {
                PageNumber = results.PageNumber,
                PageSize = results.PageSize,
                TotalPages = results.TotalPages,
                TotalResults = results.TotalResults,
                Responses = results.Responses
                    .Select(i => new DeviceResponse(System.Guid.NewGuid(), i.VersionNumber)
                    {
                        Device = i,
                        State = GetState(i)
                    }).ToList()
            };
        }


        private DeviceConnectionState GetState(DeviceInfo info)
        {
            // State reflects the controller connection at query time, looked up by the device's
            // ResponseId, not anything stored in the read model.
            return DeviceInfoHelpers.ParseToDeviceState(_controllerCollection.GetConnection(info.ResponseId));
        }
    }
}
