/*
 * Page of time-series results with the same paging figures as the paged response; Responses stays
 * null until assigned.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class TimeSeriesResponse<TResponse> where TResponse : IResponse
{
    public int TotalPages { get; set; }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public int TotalResults { get; set; }
    public IList<TResponse> Responses { get; set; }
}
