/*
 * Answers the update info query with the current client version and a download URL for the
 * matching setup file. The version comes from IVersionNumbers and fills the file name template
 * from ClientSetupSettings. The host comes from the query or, failing that, this machine. The
 * query's UseSecureDownloadUrl flag chooses between the plain and the secure scheme and port.
 */
using SollaRix.Server.Commands;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Server.Versions;
using System.Net;

namespace SollaRix.Server.ClientUpdate.Queries;

public class GetClientUpdateInfoService : IClientUpdateService, ISingleQueryHandler<GetUpdateInfoForClient, ClientUpdateInfo>
{
    private readonly ClientSetupSettings _clientSetupSettings;
    private readonly IVersionNumbers _versionNumbers;

    public GetClientUpdateInfoService(ClientSetupSettings clientSetupSettings,
        IVersionNumbers versionNumbers)
    {
        _clientSetupSettings = clientSetupSettings;
        _versionNumbers = versionNumbers;
    }

    public Task<SingleResult<ClientUpdateInfo>> HandleAsync(QueryContext<GetUpdateInfoForClient> context)
    {
        GetUpdateInfoForClient query = context.Query;

        Version version = _versionNumbers.GetClientVersionNumber();

        string clientSetupFileName = (_clientSetupSettings.ClientSetupFilePlaceholder ?? "").Replace(
            "|||CLIENTVERSION|||", version.ToString());

        // Without a host from the caller, this machine's DNS host name is used.
        string host = query.UpdateHost ?? Dns.GetHostName();

        string downloadUrl = $"{_clientSetupSettings.Scheme}://{host}:{_clientSetupSettings.Port}/{_clientSetupSettings.Path}/{clientSetupFileName}";
        // The secure URL fully replaces the plain one, keeping the same host, path and file name.
        if (query.UseSecureDownloadUrl)
        {
            downloadUrl = $"{_clientSetupSettings.SecureScheme}://{host}:{_clientSetupSettings.SecurePort}/{_clientSetupSettings.Path}/{clientSetupFileName}";
        }

        var result = new ClientUpdateInfo()
        {
            CurrentVersion = version.ToString(),
            DownloadUrl = downloadUrl
        };

        // Nothing here awaits, so the result is returned as a completed task.
        return Task.FromResult<SingleResult<ClientUpdateInfo>>(result);
    }
}
