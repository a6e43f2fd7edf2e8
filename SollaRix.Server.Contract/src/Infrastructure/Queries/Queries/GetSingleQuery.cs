/*
 * Query for one response by its identifier, with an init-only correlation id.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetSingleQuery : IQuery
{
    public Guid ResponseId { get; set; }
    public Guid CorrelationId { get; init; }
}
