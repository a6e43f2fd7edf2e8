/*
 * Builds one ConnectionHttp per configuration while sharing the logger, retry-policy registry and
 * client factory it was constructed with. Each device therefore gets its own base address and ID
 * but the same retry behaviour and client source.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using Microsoft.Extensions.Logging;
using Polly.Registry;

namespace SollaRix.Server.PatTester.Controller.Http.Connection;

public class ConnectionHttpFactory : IFactory<IConnectionHttp, ConnectionHttpConfiguration>
{
    private readonly ILogger<ConnectionHttp> _logger;
    private readonly IPolicyRegistry<CommandPolicyEnum> _registry;
    private readonly IHttpClientFactory _clientFactory;

    public ConnectionHttpFactory(ILogger<ConnectionHttp> logger, IPolicyRegistry<CommandPolicyEnum> registry, IHttpClientFactory clientFactory)
    {
        _logger = logger;
        _registry = registry;
        _clientFactory = clientFactory;
    }

    /// <summary>
    /// Returns a new instance on every call, with no caching per device.
    /// </summary>
    public IConnectionHttp Create(ConnectionHttpConfiguration config)
    {
        return new ConnectionHttp(config, _logger, _registry, _clientFactory);
    }
}
