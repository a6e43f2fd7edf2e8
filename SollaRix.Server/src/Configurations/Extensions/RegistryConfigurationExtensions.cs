/*
 * Lets a configuration builder read settings from a Windows registry key by adding a registry
 * source for the given path.
 */
using SollaRix.Server.Configurations.Registry;
using Microsoft.Extensions.Configuration;

namespace SollaRix.Server.Configurations.Extensions;

public static class RegistryConfigurationExtensions
{
    public static IConfigurationBuilder AddRegistry(
        this IConfigurationBuilder builder, string registryPath)
    {
        // The provider later opens this path under HKEY_LOCAL_MACHINE.
        return builder.Add(new RegistryConfigurationSource(registryPath));
    }
}
