/*
 * Response carrying the current client version and its package download URL, as built by
 * GetClientUpdateInfo.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

public class ClientUpdateInfo : ResponseBase
{
    public ClientUpdateInfo(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }

    public Version CurrentVersion { get; set; }
    public string DownloadUrl { get; set; }
}
