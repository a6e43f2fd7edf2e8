/*
 * Lets a query carry an optional array of sort orders over T.
 */
namespace SollaRix.Server.Utils.Common.CQRS;

public interface ISortedQuery<T>
    where T : struct, IConvertible
{
    SortOrder<T>[]? SortBy { get; set; }
}
