using Autofac;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Handlers;

/// <summary>
/// Hands a command or query to its handler when the caller does not take the handler in its
/// constructor: the handler is resolved from the container for the command's runtime type, so it
/// runs through the same decorators as an injected one.
/// </summary>
public class DynamicHandler : IDynamicHandler
{
    private readonly ILifetimeScope _scope;

    public DynamicHandler(ILifetimeScope scope)
    {
        _scope = scope;
    }

    public Task<CommandResult> HandleAsync<T>(object source, T command) where T : ICommand
    {
        command.SourceType ??= source.GetType().Name;
        var handlerType = typeof(IHandleCommand<>).MakeGenericType(command.GetType());
        var handler = _scope.Resolve(handlerType);
        return (Task<CommandResult>)handlerType.GetMethod(nameof(IHandleCommand<T>.HandleAsync))!.Invoke(handler, new object[] { command })!;
    }

    public Task<TResponse?> GetAsync<TQuery, TResponse>(TQuery query, CancellationToken token)
        where TQuery : IQuery where TResponse : IResponse
    {
        return _scope.Resolve<IHandleSingleQuery<TQuery, TResponse>>().HandleAsync(query, token);
    }

    public Task<PagedQueryResponse<TResponse>> QueryAsync<TQuery, TResponse>(TQuery query, CancellationToken token)
        where TQuery : IQuery where TResponse : IResponse
    {
        return _scope.Resolve<IHandlePagedQuery<TQuery, TResponse>>().HandleAsync(query, token);
    }
}
