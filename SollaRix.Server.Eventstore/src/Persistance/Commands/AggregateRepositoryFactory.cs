/*
 * Keeps one repository per configuration in the memory cache, keyed by the configuration object,
 * so a later call with a key that compares equal reuses it instead of building another. A
 * single-slot semaphore lets only one caller run the lookup-then-create step at a time. This stops
 * two concurrent calls from each creating a repository for the same key.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;

namespace SollaRix.Server.Eventstore.Persistance.Commands; 

public class AggregateRepositoryFactory : IFactory<IAggregateRepository, AggregateRepositoryConfiguration> {
    private readonly IMemoryCache _cache;
    private readonly Func<IAggregateRepository> _repositoryFactory;
    private readonly ILogger<AggregateRepositoryFactory> _logger;
    /// <summary>
    /// The wait limit for the semaphore, in milliseconds.
    /// </summary>
    private readonly int _timeout = 1000;
    private readonly SemaphoreSlim _isAvailable = new(1, 1);
    private readonly MemoryCacheEntryOptions _options = new() {
        SlidingExpiration = TimeSpan.FromSeconds(10)
    };

    public AggregateRepositoryFactory(IMemoryCache cache, Func<IAggregateRepository> repositoryFactory, ILogger<AggregateRepositoryFactory> logger) {
        _cache = cache;
        _repositoryFactory = repositoryFactory;
        _logger = logger;
    }
    
    public IAggregateRepository Create(AggregateRepositoryConfiguration config) {
        // Callers still blocked after one second get a TimeoutException and never reach the cache.
        if (!_isAvailable.Wait(_timeout)) {
            throw new TimeoutException();
        }
        try {
            var result = _cache.Get<IAggregateRepository>(config);
            if (result != null) {
                return result;
            }
            result = _repositoryFactory();
            // With sliding expiration, each read within ten seconds extends the entry's lifetime.
            // Ten seconds without access lets it expire, and the next call builds a fresh
            // repository.
            _cache.Set(config, result, _options);
            
            return result;
        }
        catch (Exception e) {
            _logger.LogError(e, "({Type}_{Id}) => Unhandled Error in Create.", config.Type.Name, config.AggregateId);
            throw;
        }
        finally {
            _isAvailable.Release();
        }
        
    }
}
