/*
 * Keeps the registry path and passes it to a new registry provider each time the configuration
 * builder builds.
 */
using Microsoft.Extensions.Configuration;

namespace SollaRix.Server.Configurations.Registry;
public class RegistryConfigurationSource : IConfigurationSource
{
    string fn;
    public RegistryConfigurationSource(string registryPath)
    {
        fn = registryPath;
    }
    public IConfigurationProvider Build(IConfigurationBuilder builder)
    {
        return new RegistryConfigurationProvider(fn);
    }
}
