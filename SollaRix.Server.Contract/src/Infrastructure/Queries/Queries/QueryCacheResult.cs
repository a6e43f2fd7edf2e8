/*
 * Record pairing a correlation Guid with an IResponse; both properties stay settable.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public record QueryCacheResult
{
    public Guid CorrelationId { get; set; }

    public IResponse Response { get; set; }
}
