/*
 * Base for paged queries; the constructor starts each request on page 1 with 100 items per page,
 * and callers may change both.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public abstract class PagedQueryRequestBase: IPagedQueryRequest
{
    protected PagedQueryRequestBase()
    {
        PageNumber = 1;
        PageSize = 100;
    }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public Guid CorrelationId { get; init; }
}
