/*
 * Plain paged query using the base defaults of page 1, size 100.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public class GetQuery : PagedQueryRequestBase
{
}
