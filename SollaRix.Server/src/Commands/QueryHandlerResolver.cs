/*
 * Resolves query handlers from an Autofac container with the same copy-on-write cache scheme as
 * command resolution: root-scope handlers are cached, readers go lock-free, and writers copy and
 * swap under a lock. A missing handler yields null instead of an exception, and IsHandled checks
 * registration by reflection without resolving anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autofac;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Commands;

public sealed class QueryHandlerResolver(IComponentContext componentContext) : IQueryHandlerResolver
{
    private volatile Dictionary<Type, object> _handlerCache = new();
    private readonly object _lock = new();

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IQueryHandler<TQuery, TResult> ResolveHandler<TQuery, TResult>() where TQuery : IQuery<TResult>
    {
        if (_handlerCache.TryGetValue(typeof(IQueryHandler<TQuery, TResult>), out var cachedHandler))
        {
            return (IQueryHandler<TQuery, TResult>)cachedHandler;
        }

        // TryResolve lets an unregistered handler come back as null (default!), so callers have to
        // check for it. Nothing is cached in that case.
        if (!componentContext.TryResolve(out IQueryHandler<TQuery, TResult>? handler))
        {
            return default!;
        }
        
        if (IsSingletonRegistration(typeof(IQueryHandler<TQuery, TResult>)))
        {
            lock (_lock)
            {
                if (_handlerCache.TryGetValue(typeof(IQueryHandler<TQuery, TResult>), out cachedHandler))
                {
                    return (IQueryHandler<TQuery, TResult>)cachedHandler;
                }

                var newCache = new Dictionary<Type, object>(_handlerCache)
                {
                    [ typeof(IQueryHandler<TQuery, TResult>)] = handler
                };
                _handlerCache = newCache;
            }
        }

        return handler;
    }

    public bool IsHandled(IQuery query)
    {
        var queryType = query.GetType();
        // Finds the query's IQuery<TResult> interface to learn TResult; a query without a generic
        // IQuery<> interface gives false. For example, a query implementing IQuery<int> is checked
        // against IQueryHandler<ThatQuery, int>.
        var queryInterface = queryType.GetInterfaces().FirstOrDefault(i => 
            i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IQuery<>));

        if (queryInterface is null)
            return false;

        var resultType = queryInterface.GetGenericArguments()[0];
        var handlerType = typeof(IQueryHandler<,>).MakeGenericType(queryType, resultType);
        
        return componentContext.IsRegistered(handlerType);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool IsSingletonRegistration(Type handlerType)
    {
        return componentContext.ComponentRegistry.TryGetRegistration(new Autofac.Core.TypedService(handlerType), out var registration) &&
               registration.Lifetime is Autofac.Core.Lifetime.RootScopeLifetime;
    }
}
