/*
 * Resolves command handlers from an Autofac container and caches only those registered with
 * root-scope (singleton) lifetime, so later lookups skip the container. Handlers with any other
 * lifetime are resolved fresh on every call. The cache is replaced rather than mutated: readers
 * check the current dictionary without locking, while writers copy it under a lock, add the entry
 * and swap in the copy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autofac;
using SollaRix.Server.Commands.Contract;

namespace SollaRix.Server.Commands;

public sealed class CommandHandlerResolver : ICommandHandlerResolver
{
    private readonly IComponentContext _componentContext;
    /// <summary>
    /// Volatile so lock-free readers see a newly swapped dictionary. A dictionary is not modified
    /// after it has been published here.
    /// </summary>
    private volatile Dictionary<Type, object> _handlerCache;
    private readonly object _lock = new();
    
    public CommandHandlerResolver(IComponentContext componentContext)
    {
        _componentContext = componentContext;
        _handlerCache = new Dictionary<Type, object>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ICommandHandler<TCommand> ResolveHandler<TCommand>() where TCommand : ICommand
    {
        Type handlerType = typeof(ICommandHandler<TCommand>);
        
        // Fast path - avoid IsRegistered check since we know if it exists when cached
        if (_handlerCache.TryGetValue(handlerType, out var cachedHandler))
        {
            return (ICommandHandler<TCommand>)cachedHandler;
        }

        // Resolve the handler
        var handler = _componentContext.Resolve<ICommandHandler<TCommand>>();
        
        // Only cache if it's a singleton
        if (IsSingletonRegistration(handlerType))
        {
            lock (_lock)
            {
                // Re-check under the lock, because another thread may have cached this handler
                // meanwhile; its instance wins over the one just resolved.
                if (_handlerCache.TryGetValue(handlerType, out cachedHandler))
                {
                    return (ICommandHandler<TCommand>)cachedHandler;
                }

                // Create new dictionary for copy-on-write semantics
                var newCache = new Dictionary<Type, object>(_handlerCache) { [handlerType] = handler };
                _handlerCache = newCache;
            }
        }
        
        return handler;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool IsSingletonRegistration(Type handlerType)
    {
        return _componentContext.ComponentRegistry.TryGetRegistration(new Autofac.Core.TypedService(handlerType), out var registration) &&
               registration.Lifetime is Autofac.Core.Lifetime.RootScopeLifetime;
    }
}
