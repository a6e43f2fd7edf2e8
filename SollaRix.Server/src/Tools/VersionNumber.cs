/*
 * Reads version numbers and the client build date from JSON files whose paths come from the server
 * settings, parsing them with Newtonsoft. The server version prefers the server file and reads the
 * base file only when the server file is absent. A missing file or a null parse result falls back
 * to a default InternalVersion, or to the Unix epoch for the build date. Files are read again on
 * every call, and nothing is cached.
 */
using System;
using System.IO;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Tools;
using Newtonsoft.Json;

namespace SollaRix.Server.Tools
{
    public class VersionNumber : IVersionNumber
    {
        private readonly IServerSettings _settings;

        public VersionNumber(
            IServerSettings settings)
        {
            _settings = settings;
        }

        public Version GetVersionNumber()
        {
            var serverVersionFile = _settings.ServerVersionFile;
            var baseVersionFile = _settings.BaseVersionFile;

            // This default stands when neither the server file nor the base file exists.
            var version = new InternalVersion();
            if (File.Exists(serverVersionFile))
            {
                version = JsonConvert.DeserializeObject<InternalVersion>(File.ReadAllText(serverVersionFile));
            }
            else if (File.Exists(baseVersionFile))
            {
                version = JsonConvert.DeserializeObject<InternalVersion>(File.ReadAllText(baseVersionFile));
            }

            // A file whose JSON is literally null deserializes to null, so this replaces it before
            // its fields are read.
            if (version == null)
            {
                version = new InternalVersion();
            }

            // Version's constructor throws if any component is negative.
            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }

        public Version GetClientVersionNumber()
        {
            var clientVersionFile = _settings.ClientVersionFile;

            var version = new InternalVersion();
            if (File.Exists(clientVersionFile))
            {
                version = JsonConvert.DeserializeObject<InternalVersion>(File.ReadAllText(clientVersionFile));
            }

            if (version == null)
            {
                version = new InternalVersion();
            }

            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }

        public DateTimeOffset GetClientBuildDate()
        {
            var clientBuildDateFile = _settings.ClientBuildDateFile;

            // The Unix epoch is returned when the build-date file is absent.
            var buildDate = DateTimeOffset.UnixEpoch;
            if (File.Exists(clientBuildDateFile))
            {
                // The file content must be a single JSON date value that Newtonsoft can convert to
                // DateTimeOffset.
                buildDate = JsonConvert.DeserializeObject<DateTimeOffset>(File.ReadAllText(clientBuildDateFile));
            }

            return buildDate;
        }
        
        /// <summary>
        /// Reads the controller target version from its own file, with the same defaulting as the
        /// client version.
        /// </summary>
        public Version GetControllerTargetVersionNumber()
        {
            var controllerVersionFile = _settings.ControllerVersionFile;

            var version = new InternalVersion();
            if (File.Exists(controllerVersionFile))
            {
                version = JsonConvert.DeserializeObject<InternalVersion>(File.ReadAllText(controllerVersionFile));
            }

            if (version == null)
            {
                version = new InternalVersion();
            }

            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }
    }
}
