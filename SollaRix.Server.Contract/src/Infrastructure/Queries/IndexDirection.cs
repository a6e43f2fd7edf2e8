/*
 * Sort direction of a read model index, ascending or descending.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries;

public enum IndexDirection
{
    Ascending,
    Descending
}
