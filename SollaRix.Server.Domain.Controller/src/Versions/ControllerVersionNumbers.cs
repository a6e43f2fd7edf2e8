/*
 * Reads the controller target version from a JSON file whose settings path is first made absolute.
 * A missing file yields null rather than an error, while content that deserializes to null throws.
 */
using System.Text.Json;
using SollaRix.Server.Domain.Controller.Settings;
using SollaRix.Server.Domain.Common.Contract.Versions;

namespace SollaRix.Server.Domain.Controller.Versions
{
    using System;
    using System.IO;
    using SollaRix.Server.Utils.Server.Extensions;

    public class ControllerVersionNumbers : IControllerVersionNumbers
    {
        private readonly IServerSettingsForPatTester _serverSettings;

        public ControllerVersionNumbers(IServerSettingsForPatTester serverSettings)
        {
            _serverSettings = serverSettings;
        }

        public Version GetControllerTargetVersionNumber()
        {
            var species = _serverSettings.ControllerVersionFile.ConvertRelativePathToAbsolutePathForLocalFile();
            if (File.Exists(species))
            {
                var version = JsonSerializer.Deserialize<InternalVersion>(File.ReadAllText(species));
                // A file holding just the JSON literal null deserializes to null and reaches this
                // branch.
                if (version is null)
                {
                    throw new Exception($"Failed to deserialize the controller version file: {species}");
                }

                // Builds the four-part Version from the file's Major, Minor, Build and Revision
                // values.
                return new Version(version.Major, version.Minor, version.Build, version.Revision);
            }

            return null;
        }
    }
}
