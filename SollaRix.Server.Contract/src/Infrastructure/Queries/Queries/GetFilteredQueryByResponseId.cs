/*
 * Filtered paged query narrowed further to one response identifier.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetFilteredQueryByResponseId : GetFilteredQuery
{
    public Guid ResponseId { get; set; }
}
