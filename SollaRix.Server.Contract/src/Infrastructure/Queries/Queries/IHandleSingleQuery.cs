/*
 * Handles one query type and returns a single response, or null.
 */
namespace SollaRix.Server.Contract.Infrastructure.Queries.Queries;

public interface IHandleSingleQuery<in TQuery, TResponse> where TQuery : IQuery where TResponse : IResponse
{
	Task<TResponse?> HandleAsync(TQuery query, CancellationToken token);
}
