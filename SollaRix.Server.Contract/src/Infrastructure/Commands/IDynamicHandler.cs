/*
 * Dispatches commands, single queries and paged queries by their generic type arguments, so a
 * caller needs no handler reference. GetAsync may return null, while QueryAsync returns a paged
 * response.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Infrastructure.Commands
{
    public interface IDynamicHandler
    {
        Task<CommandResult> HandleAsync<T>(object source, T command) where T : ICommand;
        Task<TResponse?> GetAsync<TQuery, TResponse>(TQuery query, CancellationToken token) where TQuery : IQuery where TResponse : IResponse;
        Task<PagedQueryResponse<TResponse>> QueryAsync<TQuery, TResponse>(TQuery query, CancellationToken token) where TQuery : IQuery where TResponse : IResponse;
    }
}
