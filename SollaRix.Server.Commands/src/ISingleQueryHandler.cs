using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Commands;

/// <summary>
/// Handler of a query for one item.
/// </summary>
public interface ISingleQueryHandler<TQuery, T> : IQueryHandler<TQuery, SingleResult<T>>
    where TQuery : IQuery<SingleResult<T>>;

/// <summary>
/// Handler of a list query.
/// </summary>
public interface IListQueryHandler<TQuery, T> : IQueryHandler<TQuery, ListResult<T>>
    where TQuery : IQuery<ListResult<T>>;
