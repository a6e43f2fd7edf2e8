/*
 * Manages server package updates on the host by running shell commands and scripts through
 * IHostScriptRunner. Most public methods refuse non-Linux systems, fall back to the admin password
 * when no root password is given, and prove that password with a trial command before doing
 * anything else. Version queries parse apt-cache policy output for the server package. Installs
 * either extract an upgrade archive to a fresh temp folder and launch its script, or validate a
 * .deb archive and launch a bundled update script with the reset script attached. Long-running
 * scripts are started without awaiting and write their progress to a dated log file.
 */
using System;
using System.IO;
using System.Security.Authentication;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Contract.Infrastructure.Tools;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate.Exceptions;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate
{
    public class HostServerUpdater : IServerUpdater
    {
        /// <summary>
        /// These are relative paths that are made absolute before use. The reset script is handed
        /// as an extra file to both update scripts.
        /// </summary>
        private const string SourceUpdateAndResetScriptFilePath = "scripts/update-server-and-reset.sh";
        private const string SourceUpdateFromDebAndResetScriptFilePath = "scripts/update-server-from-deb-and-reset.sh";

        private const string SourceResetScriptFilePath = "scripts/reset.sh";
        private const string ServerPackageName = "sollarix.serverd";

        /// <summary>
        /// An upgrade archive is recognized by its name ending in UpgradeFile and must contain
        /// UpgradeScript, which is run after extraction.
        /// </summary>
        private const string UpgradeScript = "upgrade2.0.sh";
        public const string UpgradeFile = "upgrade2.0.tgz";


        private readonly IServerAdminSettings _adminSettings;
        private readonly IServerSettings _serverSettings;
        private readonly ILogger<HostServerUpdater> _logger;
        private readonly IHostScriptRunner _scriptRunner;
        private readonly IVersionNumber _versionNumber;

        public HostServerUpdater(ILogger<HostServerUpdater> logger, IServerAdminSettings adminSettings,
            IServerSettings serverSettings, IHostScriptRunner scriptRunner, IVersionNumber versionNumber)
        {
            _logger = logger;
            _adminSettings = adminSettings;
            _serverSettings = serverSettings;
            _scriptRunner = scriptRunner;
            _versionNumber = versionNumber;
        }

        /// <summary>
        /// There is one file per day, named like update-yyyyMMdd with no extension. Each script
        /// started here logs into the file for the day it was launched.
        /// </summary>
        private string LogFilePath => $"{_serverSettings.LogFilePath}/update-{DateTime.Now:yyyyMMdd}";

        /// <summary>
        /// The order is platform check, password fallback, authentication test, then launch.
        /// Because the script is not awaited, the method returns once it has started, and later
        /// failures show only in the log. Exceptions raised before the launch are logged and
        /// rethrown.
        /// </summary>
        public async Task StartAutomaticUpdateAsync(string rootPassword)
        {
            try
            {
                if (!OperatingSystem.IsLinux())
                {
                    throw new NotSupportedException("Only Linux is supported.");
                }

                _logger.LogInformation("Starting automatic update. Logging into {LogFile}", LogFilePath);

                if (string.IsNullOrWhiteSpace(rootPassword))
                {
                    _logger.LogDebug("Using default password for update");
                    rootPassword = _adminSettings.Password;
                }

                await TestAuthenticationAsync(rootPassword).ConfigureAwait(false);

                var sourceScriptPath = SourceUpdateAndResetScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();
                var sourceResetScriptPath = SourceResetScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();

                _scriptRunner.RunLocalScriptOnTargetSystemAsync(sourceScriptPath, string.Empty,
                        new[] {sourceResetScriptPath}, LogFilePath, rootPassword)
                    .DoNotWait(_logger);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Automatic update failed");
                throw;
            }
        }

        public async Task<Version> GetAvailableVersionAsync()
        {
            try
            {
                if (!OperatingSystem.IsLinux())
                {
                    throw new NotSupportedException("Only Linux is supported.");
                }

                _logger.LogTrace("Reading available server version from apt");

                const string command =
                    $"apt-cache policy {ServerPackageName} | grep -P '\\d+\\.\\d+\\.\\d+\\.\\d+' -o | sort -t. -k 1,1n -k 2,2n -k 3,3n -k 4,4n | tail -1";

                var result = await _scriptRunner.RunCommandOnTargetSystemAsync(command).ConfigureAwait(false);

                if (result.Success)
                {
                    // Empty or malformed output yields null rather than an exception, the same as
                    // a failed command.
                    return Version.TryParse(result.Output.Trim(), out var version) ? version : null;
                }

                _logger.LogWarning("Reading available server version from apt was not successful");
                return null;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Reading available server version from apt failed");
                throw;
            }
        }

        public async Task<bool> CheckOnlineForAvailableVersionAsync(string rootPassword)
        {
            try
            {
                if (!OperatingSystem.IsLinux())
                {
                    throw new NotSupportedException("Only Linux is supported.");
                }

                _logger.LogTrace("Checking online for available server versions using apt");

                if (string.IsNullOrWhiteSpace(rootPassword))
                {
                    _logger.LogDebug("Using default password for checking available version online");
                    rootPassword = _adminSettings.Password;
                }

                await TestAuthenticationAsync(rootPassword).ConfigureAwait(false);

                // Only refreshes the package lists; the returned flag tells the caller whether
                // that worked, after which GetAvailableVersionAsync can read the updated
                // candidates.
                var result = await _scriptRunner.RunCommandOnTargetSystemAsync("apt-get update", LogFilePath, rootPassword, true)
                    .ConfigureAwait(false);

                if (!result.Success)
                {
                    _logger.LogError("Checking online for available server versions using apt failed");
                }

                return result.Success;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Checking online for available server versions using apt failed");
                throw;
            }
        }

        public async Task<Version> GetCurrentVersionAsync()
        {
            try
            {
                // Windows hosts have no apt package, so the version comes from IVersionNumber
                // instead.
                if (OperatingSystem.IsWindows())
                {
                    return _versionNumber.GetVersionNumber();
                }

                _logger.LogTrace("Reading currently installed server versions using apt");

                const string command =
                    $"apt-cache policy {ServerPackageName} | grep -P '(?<=\\*{{3}}\\s)\\d+\\.\\d+\\.\\d+\\.\\d+' -o";

                var result = await _scriptRunner.RunCommandOnTargetSystemAsync(command).ConfigureAwait(false);

                if (result.Success)
                {
                    return new Version(result.Output.Trim());
                }

                _logger.LogError("Reading currently installed server versions using apt was not successful");
                return null;
            }
            catch (Exception ex)
            {
                // Unlike the other public methods, this one logs errors and returns null instead
                // of rethrowing. That includes a Version constructor failure on empty or
                // unexpected output.
                _logger.LogError(ex, "Reading currently installed server versions failed");
                return null;
            }
        }

        public async Task InstallFromFileAsync(string file, string rootPassword)
        {
            try
            {
                if (!OperatingSystem.IsLinux())
                {
                    throw new NotSupportedException("Only Linux is supported.");
                }

                _logger.LogTrace("Installing server manually from file {File}", file);

                if (string.IsNullOrWhiteSpace(rootPassword))
                {
                    _logger.LogDebug("Using default password for update from deb archive");
                    rootPassword = _adminSettings.Password;
                }

                await TestAuthenticationAsync(rootPassword).ConfigureAwait(false);

                // Files named like UpgradeFile take the extraction path; anything else is treated
                // as a Debian package.
                if (file.EndsWith(UpgradeFile))
                {
                    await TestUpgradeFileAsync(file).ConfigureAwait(false);
                    
                        // A random name under the temp folder. If it already exists it is deleted
                        // and recreated, so extraction starts in a newly created directory.
                        var tempdir = Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());
                        if (Directory.Exists(tempdir))
                        {
                            Directory.Delete(tempdir, true);
                            Directory.CreateDirectory(tempdir);
                        }
                        else
                        {
                            Directory.CreateDirectory(tempdir);
                        }
                        var upgradeScriptPath=Path.Combine(tempdir,UpgradeScript);

                        
                        // Both paths sit inside single quotes after EscapeSingleQuotes, so spaces
                        // or quotes in a name stay within one shell argument.
                        var extractResult = await _scriptRunner.RunCommandOnTargetSystemAsync(
                                $"tar xf '{EscapeSingleQuotes(file)}' -C '{EscapeSingleQuotes(tempdir)}'")
                            .ConfigureAwait(false);
                        if (!extractResult.Success)
                        {
                            throw new Exception($"Extracting upgrade file {file} failed. Error: {extractResult.Error} Output: {extractResult.Output}");
                        }
        
                        // Launched from the extracted folder and not awaited, so its result
                        // appears only in the log.
                        _scriptRunner.RunUpgradeScriptAsync(upgradeScriptPath, LogFilePath, rootPassword)
                            .DoNotWait(_logger);
                    
                }
                else
                {
                    await TestServerDebFileAsync(file).ConfigureAwait(false);

                    var sourceScriptPath =
                        SourceUpdateFromDebAndResetScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();
                    var sourceResetScriptPath = SourceResetScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();

                    // The .deb path is passed as the update script's argument, together with the
                    // reset script.
                    _scriptRunner.RunLocalScriptOnTargetSystemAsync(sourceScriptPath, file, new[] {sourceResetScriptPath},
                            LogFilePath, rootPassword)
                        .DoNotWait(_logger);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Installing server manually from file {File} failed", file);
                throw;
            }
        }

        public async Task<bool> IsRunningAsRootUserAsync()
        {
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    // Windows is reported as root without any check.
                    return true;
                }

                // A failing whoami raises an exception carrying its error and output rather than
                // returning false.
                var result = await _scriptRunner.RunCommandOnTargetSystemAsync("whoami").ConfigureAwait(false);
                if (result.Success)
                {
                    return result.Output.Trim() == "root";
                }

                throw new Exception(result.Error + " " + result.Output);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Checking current user failed");
                throw;
            }
        }

        /// <summary>
        /// Makes two checks, and each failure throws WrongDebianArchiveException. First, dpkg -I
        /// must be able to read the file as a Debian archive. Second, its info must mention
        /// ServerPackageName, which grep enforces by exiting non-zero when nothing matches.
        /// </summary>
        private async Task TestServerDebFileAsync(string file)
        {
            if (!OperatingSystem.IsLinux())
            {
                throw new NotSupportedException("Only Linux is supported.");
            }

            _logger.LogTrace("Testing debian archive {File}", file);
            var result = await _scriptRunner.RunCommandOnTargetSystemAsync($"dpkg -I  '{EscapeSingleQuotes(file)}'").ConfigureAwait(false);
            if (!result.Success)
            {
                _logger.LogDebug("Could not get dpkg -I from archive {File}", file);
                throw new WrongDebianArchiveException($"File: {file} Error: {result.Error} Output: {result.Output}");
            }

            result = await _scriptRunner.RunCommandOnTargetSystemAsync($"dpkg -I  '{EscapeSingleQuotes(file)}' | grep {ServerPackageName}")
                .ConfigureAwait(false);
            if (!result.Success)
            {
                _logger.LogDebug("Debian archive {File} does not belong to a server installation", file);
                throw new WrongDebianArchiveException(
                    $"Package does no contain server. File: {file} Error: {result.Error} Output: {result.Output}");
            }
        }

        /// <summary>
        /// Lists the archive contents and requires an entry matching UpgradeScript. A failure
        /// covers both an unreadable archive and a missing script. The file is deleted before
        /// WrongUpgradeFileException is thrown.
        /// </summary>
        private async Task TestUpgradeFileAsync(string file)
        {
            if (!OperatingSystem.IsLinux())
            {
                throw new NotSupportedException("Only Linux is supported.");
            }

            _logger.LogTrace("Testing upgrade file {File}", file);
            var result = await _scriptRunner.RunCommandOnTargetSystemAsync($"tar tf '{EscapeSingleQuotes(file)}' |grep {UpgradeScript}").ConfigureAwait(false);

            if (!result.Success)
            {
                _logger.LogDebug("{File} is no valid upgrade file, it is either no valid tgz or {Script} is missing inside", file,
                    UpgradeScript);
                File.Delete(file);
                throw new WrongUpgradeFileException($"{file} is no valid upgrade file. Error: {result.Error} Output: {result.Output}");
            }
        }

        /// <summary>
        /// Runs a harmless echo with the given password. If the runner reports failure,
        /// AuthenticationException stops the caller before any script starts.
        /// </summary>
        private async Task TestAuthenticationAsync(string password)
        {
            _logger.LogTrace("Testing authentication");
            var result = await _scriptRunner.RunCommandOnTargetSystemAsync("echo 'Testing authentication...'", null, password, true).ConfigureAwait(false);
            if (!result.Success)
            {
                _logger.LogDebug("Testing authentication was not successful");
                throw new AuthenticationException();
            }
        }

        /// <summary>
        /// Ends the quoted string, adds an escaped quote and reopens the string: it's becomes
        /// it'\''s, which a shell reads inside single quotes as it's. Null stays null.
        /// </summary>
        private static string EscapeSingleQuotes(string value)
        {
            return value?.Replace("'", "'\\''");
        }
    }
}
