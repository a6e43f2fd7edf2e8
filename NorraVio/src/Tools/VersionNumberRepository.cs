/*
 * Reads the version once at construction, preferring the controller version file and falling back
 * to the base version file. If neither file exists, or deserialization returns null, a default
 * Version is kept. GetVersionNumber returns that same stored instance on every call.
 */
using System.Diagnostics.CodeAnalysis;
using NorraVio.Board.Messages;
using NorraVio.Core.Serialization;
using NorraVio.Settings;
using Microsoft.Extensions.Options;
using Version = NorraVio.Infrastructure.Messages.Version;

namespace NorraVio.Tools;

[ExcludeFromCodeCoverage]
public class VersionNumberRepository : IVersionNumberRepository
{
    private readonly Version _version;

    public VersionNumberRepository(VersionSettings versionSettings)
    {
        var controllerVersionFile = versionSettings.ControllerVersionFile;
        var baseVersionFile = versionSettings.BaseVersionFile;

        var version = new Version();

        // When both files exist, only the controller file is read.
        if (File.Exists(controllerVersionFile))
        {
            // A failure to read an existing file throws out of the constructor.
            var jsonString = File.ReadAllText(controllerVersionFile);
            // A null deserialization result is replaced by a default Version.
            version = jsonString.Deserialize<Version>() ?? new Version();
        }
        else if (File.Exists(baseVersionFile))
        {
            var jsonString = File.ReadAllText(baseVersionFile);
            version = jsonString.Deserialize<Version>() ?? new Version();
        }

        _version = version;
    }

    public Version GetVersionNumber()
    {
        return _version;
    }
}
