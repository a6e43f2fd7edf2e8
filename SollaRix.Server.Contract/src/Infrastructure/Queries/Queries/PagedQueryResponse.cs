/*
 * One page of query results with the paging figures needed to fetch the rest; Responses has no
 * default and stays null until assigned.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class PagedQueryResponse<TResponse> where TResponse : IResponse
{
    public int TotalPages { get; set; }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public int TotalResults { get; set; }
    public IList<TResponse> Responses { get; set; }
}
