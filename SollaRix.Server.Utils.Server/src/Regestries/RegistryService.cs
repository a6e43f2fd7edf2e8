/*
 * Reads and writes string values under HKEY_LOCAL_MACHINE. Each call opens its own key handle and
 * disposes it when the call returns, so no handle is kept between calls.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Runtime.Versioning;

namespace SollaRix.Server.Utils.Server.Regestries;

[SupportedOSPlatform("windows")]
public class RegistryService
{
    private readonly ILogger<RegistryService> _logger;

    public RegistryService(ILogger<RegistryService> logger)
    {
        _logger = logger;
    }

    public void SetValue(string path, string key, string? value)
    {
        // CreateSubKey opens the key for writing and creates any missing levels of the path.
        using var registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path);
        if (registryKey == null)
        {
            throw new InvalidOperationException("Failed to open or create registry key.");
        }

        registryKey.SetValue(key, value);
    }

    public string? GetValue(string path, string key)
    {
        // OpenSubKey opens read-only. A missing key is logged and gives null, the same result as a
        // missing value under an existing key.
        using var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
        if (registryKey == null)
        {
            _logger.LogWarning("Registry key not found: {RegistryPath}", path);
            return null;
        }

        return registryKey.GetValue(key)?.ToString();
    }
}
