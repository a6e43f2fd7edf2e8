/*
 * Paged query adding a free-text filter that starts as an empty string.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetFilteredQuery: PagedQueryRequestBase
{
    public string Filter { get; set; } = string.Empty;
}
