/*
 * Query for update info; a null UpdateHost makes GetClientUpdateInfo use the configured service
 * hostname.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;

public class ClientUpdateInfoQuery : IQuery
{
    public string UpdateHost { get; set; }

    public Guid CorrelationId { get; init; }
}
