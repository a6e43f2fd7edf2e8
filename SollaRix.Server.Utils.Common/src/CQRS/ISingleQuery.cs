namespace SollaRix.Server.Utils.Common.CQRS;

/// <summary>
/// A query for one item; an update of that item re-runs the query itself.
/// </summary>
public interface ISingleQuery : IQuery;

/// <summary>
/// A query for one item, answered with a <see cref="SingleResult{T}"/>.
/// </summary>
public interface ISingleQuery<T> : IQuery<SingleResult<T>>, ISingleQuery;

/// <summary>
/// A single query clients can subscribe to; its entity type is T itself.
/// </summary>
public interface ISubscribableSingleQuery<T> : ISingleQuery<T>;

/// <summary>
/// A query answered with a file.
/// </summary>
public interface IFileQuery : ISingleQuery<FileQueryResult>;
