/*
 * Answers update-info queries from client setup settings alone, with no read-model lookup.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Settings;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

public class GetClientUpdateInfo : IHandleSingleQuery<ClientUpdateInfoQuery, ClientUpdateInfo>
{
    private readonly IClientSetupSettings _clientSetupSettings;

    public GetClientUpdateInfo(IClientSetupSettings clientSetupSettings)
    {
        _clientSetupSettings = clientSetupSettings;
    }

    public Task<ClientUpdateInfo> HandleAsync(ClientUpdateInfoQuery query, CancellationToken token)
    {
        // Only null falls back to ServiceHostname; an empty UpdateHost is used as is.
        var hostname = query.UpdateHost ?? _clientSetupSettings.ServiceHostname;
        return Task.FromResult(new ClientUpdateInfo(Guid.Empty, 0)
        {
            CurrentVersion = _clientSetupSettings.ClientVersion,
            DownloadUrl = $"{_clientSetupSettings.Scheme}://" +
                          $"{hostname}" +
                          $":{_clientSetupSettings.Port}" +
                          $"/{_clientSetupSettings.Path}/" +
                          $"{_clientSetupSettings.ClientZipFile}"
        });
    }
}
