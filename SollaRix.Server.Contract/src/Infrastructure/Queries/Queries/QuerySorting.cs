/*
 * Sort spec pairing a key-selector expression over T with an OrderEnum direction.
 */
using System;
using System.Linq.Expressions;

namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public record QuerySorting<T, TKey>
{
    public Expression<Func<T, TKey>> Expression { get; init; }

    public OrderEnum OrderEnum { get; init; }
}
