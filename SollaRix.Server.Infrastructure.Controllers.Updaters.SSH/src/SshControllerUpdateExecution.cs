/*
 * Updates a controller device over SSH: it locates the matching .deb package in a local
 * repository, uploads it to a unique path under /tmp on the device and runs an update script there
 * with that path. A second entry point only checks that the given credentials can run a trivial
 * command. Both entry points build a fresh runner from the injected factory on each call and keep
 * no state between calls. Authentication failures are rethrown as an AuthenticationException with
 * a user-facing message, while other errors are logged and rethrown unchanged.
 */
using SollaRix.Server.Domain.Controller.Versions;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Security.Authentication.ExtendedProtection;

namespace SollaRix.Server.Infrastructure.Controllers.Updaters.SSH
{
    public class SshControllerUpdateExecution : IControllerUpdateExecution
    {
        /// <summary>
        /// Script handed to RunScriptOnHostAsync together with the application name, the "update"
        /// argument and the uploaded package path.
        /// </summary>
        private const string SourceScriptFilePath = "scripts/update-controller-to-version.sh";
        /// <summary>
        /// Prefix of the package file names searched for locally, as in norravio_1.2.3.deb.
        /// </summary>
        private const string PackageName = "norravio";
        private const string RemotePackagePrefix = "/tmp";

        private readonly ILogger<SshControllerUpdateExecution> _logger;
        private readonly IServerSettingsForPatTester _serverSettings;
        private readonly Func<SSHRunnerConfig, ISSHRunner> _sshRunnerFactory;

        /// <summary>
        /// Passed to the runner for both the update script and the password test; it holds the same
        /// text as PackageName.
        /// </summary>
        public readonly string ApplicationName = "norravio";

        public SshControllerUpdateExecution(
            ILogger<SshControllerUpdateExecution> logger,
            IServerSettingsForPatTester serverSettings,
            Func<SSHRunnerConfig, ISSHRunner> sshRunnerFactory)
        {
            _logger = logger;
            _serverSettings = serverSettings;
            _sshRunnerFactory = sshRunnerFactory;
        }

        public async Task<bool> UpdateControllerAsync(ControllerAccess access, Version version)
        {
            // Built before the try block so that both catch handlers can log the host name.
            var config = CreateSshRunnerConfig(access);

            try
            {
                // The null check sits inside try, so a missing version is logged by the general
                // handler before it propagates.
                if (version == null)
                {
                    throw new ArgumentNullException(nameof(version));
                }

                var runner = _sshRunnerFactory(config);
                // Resolved before anything is uploaded, so a missing package fails the call
                // without transferring a file.
                var packagePath = FindControllerPackagePath(version);
                // The random GUID suffix keeps concurrent or repeated uploads from overwriting
                // each other in /tmp. Example: norravio_1.2.3.deb becomes /tmp/norravio_1.2.3.deb-<32 hex
                // digits>.deb.
                var remotePackagePath = $"{RemotePackagePrefix}/{Path.GetFileName(packagePath)}-{Guid.NewGuid():N}.deb";

                _logger.LogDebug(
                    "{DeviceId} -> Uploading package from {PackagePath} to {RemotePackagePath}",
                    config.Hostname,
                    packagePath,
                    remotePackagePath);

                // The upload has to complete first, because the script receives the remote path as
                // its argument.
                await runner
                    .UploadFileAsync(packagePath, remotePackagePath)
                    .ConfigureAwait(false);

                _logger.LogDebug(
                    "{DeviceId} -> Updating device with package {RemotePackagePath}",
                    config.Hostname,
                    remotePackagePath);

                var scriptResult = await runner.RunScriptOnHostAsync(
                    SourceScriptFilePath,
                    ApplicationName,
                    "update",
                    true,
                    remotePackagePath)
                    .ConfigureAwait(false);

                // A script that runs but fails yields false rather than an exception.
                return scriptResult.Success;
            }
            catch (AuthenticationException ae)
            {
                _logger.LogError(ae, "{DeviceId} -> Password is not valid", config.Hostname);
                // Rewrapped so callers get a password hint while the original exception stays
                // available as the inner exception.
                throw new AuthenticationException("Authentication failed, please check password.", ae);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{DeviceId} -> Error updating controller", config.Hostname);
                throw;
            }
        }

        private string FindControllerPackagePath(Version version)
        {
            // The repository root is two directory levels above the folder holding the version
            // file. For /opt/repo/dist/device/versions.json, the device directory is
            // /opt/repo/dist/device, its parent is /opt/repo/dist and the repository is /opt/repo.
            var controllerVersionFilePath = _serverSettings.ControllerVersionFile.ConvertRelativePathToAbsolutePathForLocalFile();
            var deviceDirectory = Path.GetDirectoryName(controllerVersionFilePath)
                ?? throw new InvalidOperationException($"Invalid controller version file path: {controllerVersionFilePath}");
            var distributionDirectory = Directory.GetParent(deviceDirectory)
                ?? throw new InvalidOperationException($"Could not resolve distribution directory from path: {deviceDirectory}");
            var repositoryDirectory = Directory.GetParent(distributionDirectory.FullName)?.FullName 
                ?? throw new InvalidOperationException($"Could not resolve controller repository directory from path: {distributionDirectory.FullName}");

            if (!Directory.Exists(repositoryDirectory))
            {
                throw new DirectoryNotFoundException($"Controller repository directory not found: {repositoryDirectory}");
            }

            // The trailing wildcard means version 1.2 also matches norravio_1.2.3.deb, so matches
            // whose name continues the version number are filtered out.
            var searchPattern = $"{PackageName}_{version}*.deb";
            var versionPrefix = $"{PackageName}_{version}";
            // Searches every subdirectory, so a package anywhere under the repository can match.
            var files = Directory.GetFiles(repositoryDirectory, searchPattern, SearchOption.AllDirectories)
                .Where(f => IsSameVersionPackage(Path.GetFileName(f), versionPrefix))
                .OrderBy(f => f, StringComparer.Ordinal)
                .ToArray();
            if (files.Length == 0)
            {
                throw new FileNotFoundException(
                    $"No controller package found for version {version} in '{repositoryDirectory}' (pattern '{searchPattern}').");
            }

            // Should only be one match, but log a warning if multiple files match the pattern, and use the first one found.
            if (files.Length > 1)
            {
                _logger.LogWarning(
                    "Multiple controller packages found for version {Version}. Using first match: {PackagePath}",
                    version,
                    files[0]);
            }

            // Directory.GetFiles gives no ordering guarantee, so the matches are sorted ordinally
            // to keep "first" the same between systems.
            return files[0];
        }

        /// <summary>
        /// Accepts a name only if the text after the prefix does not extend the version. For the
        /// prefix norravio_1.2, norravio_1.2.deb and norravio_1.2_arm64.deb pass, while
        /// norravio_1.20.deb (a digit follows) and norravio_1.2.3.deb (a dot, then a digit) are
        /// rejected.
        /// </summary>
        private static bool IsSameVersionPackage(string fileName, string versionPrefix)
        {
            // Relies on the search pattern having matched the prefix, so the name is at least as
            // long as versionPrefix.
            var rest = fileName.Substring(versionPrefix.Length);
            var continuesNumber = rest.Length > 0 && char.IsDigit(rest[0]);
            var continuesVersion = rest.Length > 1 && rest[0] == '.' && char.IsDigit(rest[1]);
            return !continuesNumber && !continuesVersion;
        }

        /// <summary>
        /// Shared by both entry points, so the update and the password test connect with the same
        /// settings.
        /// </summary>
        private static SSHRunnerConfig CreateSshRunnerConfig(ControllerAccess access)
        {
            return new SSHRunnerConfig(
                access.Hostname,
                access.User,
                access.Password, 
                null!, 
                22);
        }

        /// <summary>
        /// Returns false when the test command runs but reports failure, while authentication
        /// failures are thrown instead, so callers must handle both outcomes.
        /// </summary>
        public async Task<bool> IsPasswordValidAsync(ControllerAccess access)
        {
            var config = CreateSshRunnerConfig(access);

            try
            {
                var runner = _sshRunnerFactory(config);
                // The echo changes nothing on the device; only whether it succeeds matters.
                var result = await runner.RunCommandOnHostAsync("echo 'Test authentication'", false, ApplicationName).ConfigureAwait(false);
                
                if (result.Success)
                {
                    return true;
                }

                return false;
            }
            catch (AuthenticationException ae)
            {
                _logger.LogError(ae, "{DeviceId} -> Password authentication test failed,", config.Hostname);
                throw new AuthenticationException("Password authentication test failed, please check password.", ae);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{DeviceId} -> Error testing authentication", config.Hostname);
                throw;
            }
        }
    }
}
