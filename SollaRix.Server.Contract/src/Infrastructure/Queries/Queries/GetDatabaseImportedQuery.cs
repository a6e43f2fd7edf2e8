/*
 * Query carrying nothing but a correlation id, settable only at initialization.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetDatabaseImportedQuery : IQuery
{
    public Guid CorrelationId { get; init; }
}
