/*
 * Query handlers return a typed result from a QueryContext; the resolver finds a handler or
 * reports whether a query is handled.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Commands;

public interface IQueryHandlerResolver
{
    IQueryHandler<TQuery, TResult>? ResolveHandler<TQuery, TResult>() where TQuery : IQuery<TResult>;
    
    bool IsHandled(IQuery query);
}

public interface IQueryHandler<TQuery, TResult> where TQuery : IQuery<TResult>
{
	/// <summary>
	/// Executes the query
	/// </summary>
	Task<TResult> HandleAsync(QueryContext<TQuery> context);
}
