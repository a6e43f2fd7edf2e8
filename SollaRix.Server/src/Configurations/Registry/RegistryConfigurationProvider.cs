/*
 * Loads configuration from the value names of one registry key under HKEY_LOCAL_MACHINE, turning a
 * double underscore in a name into the configuration path separator. On any operating system other
 * than Windows, Load returns early and leaves Data untouched, so the source adds no settings.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;

namespace SollaRix.Server.Configurations.Registry;
public class RegistryConfigurationProvider : ConfigurationProvider
{
    string fn;
    public RegistryConfigurationProvider(string registryPath)
    {
        fn = registryPath;
    }

    /// <summary>
    /// For example, the value name Postgres__Host becomes the key Postgres:Host.
    /// </summary>
    static string Normalize(string key) =>
       key.Replace("__", ConfigurationPath.KeyDelimiter);

    public override void Load()
    {
        if (!OperatingSystem.IsWindows())
        {   
            return;
        }
   
        // Keys compare without regard to case, which matches how configuration lookups compare
        // keys.
        var data = new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);
        using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fn))
        {
            if (key != null)
            {
                foreach (var valueName in key.GetValueNames())
                {
                    var value = key.GetValue(valueName)?.ToString();
                    // Values that convert to null are skipped, and a missing key leaves the
                    // dictionary empty.
                    if (value != null)
                        data[Normalize(valueName)] = value;
                }
            }
        }

        Data = data;
    }
}
