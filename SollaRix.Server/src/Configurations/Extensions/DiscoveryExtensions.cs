/*
 * Extends the application builder with a discovery step that asks the root service provider for
 * the discovery manager.
 */
using SollaRix.Server.Domain.Controller.Discovery;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace SollaRix.Server.Configurations.Extensions;

public static class DiscoveryExtensions
{
    public static void UseDiscovery(this IApplicationBuilder builder)
    {
        // GetService returns null instead of throwing when no IDiscoveryManager is registered.
        var discoveryManager = builder.ApplicationServices.GetService<IDiscoveryManager>();
    }
}
