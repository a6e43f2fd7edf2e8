using System.Text.Json;
using SollaRix.Server.Domain.Common.Contract.Versions;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Utils.Server.Versions;

namespace SollaRix.Server.Domain.Systems.Versions;

/// <summary>
/// Reads the server, client and controller versions from the version files named in the settings.
/// A missing file, or one holding JSON null, gives 0.0.0.0; the server version falls back to the
/// base version file.
/// </summary>
public class VersionNumbers(IServerSettings settings) : IVersionNumbers
{
    public Version GetServerVersionNumber() =>
        Read(File.Exists(settings.ServerVersionFile) ? settings.ServerVersionFile : settings.BaseVersionFile);

    public Version GetClientVersionNumber() => Read(settings.ClientVersionFile);

    public Version GetControllerTargetVersionNumber() => Read(settings.ControllerVersionFile);

    private static Version Read(string file)
    {
        var version = File.Exists(file)
            ? JsonSerializer.Deserialize<InternalVersion>(File.ReadAllText(file))
            : null;
        version ??= new InternalVersion();
        return new Version(version.Major, version.Minor, version.Build, version.Revision);
    }
}
