/*
 * Runs server update work on the host over SSH: refreshing apt and reading the newest package
 * version, starting automatic or manual updates, and reporting the installed version. Each handler
 * builds its runner through CreateSshRunner, which picks the command's root password or, when that
 * is null or empty, the configured admin password. A manual update takes one of two paths. An
 * upgrade archive is checked locally with tar, uploaded, extracted into a random folder under
 * TempPath and its script started. Any other file is uploaded together with the manual update
 * script, which is then started with the file's path. Long-running scripts are launched without
 * awaiting, so the handlers return Ok once they are started.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using SollaRix.Server.Commands;
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Systems.Contract.Updates;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server;
using SollaRix.Server.Utils.Server.Extensions;
using SollaRix.Server.Utils.Server.SSHScriptRunner;
using SollaRix.Server.Utils.Server.Versions;
using SollaRix.Server.Domain.Systems.Contract.Settings;
using SollaRix.Server.Domain.Systems.ScriptRunner;

namespace SollaRix.Server.Domain.Systems.ServerUpdate;

public class SSHServerUpdater : ISSHServerUpdater
{
  /// <summary>
  /// Relative to the local application; converted to an absolute local path before use.
  /// </summary>
  private const string AutomaticUpdateScriptFilePath = "scripts/automatic-update-server.sh";
  private const string ManualUpdateScriptFilePath = "scripts/manual-update-server.sh";
  private const string ServerPackageName = "elserver";

  /// <summary>
  /// The archive name decides which manual path is taken, and this script name must appear in the
  /// archive listing.
  /// </summary>
  private const string UpgradeScript = "upgrade3.0.sh";
  private const string UpgradeFile = "upgrade3.0.tgz";
  /// <summary>
  /// Remote folder on the host that receives uploads and extracted upgrade files.
  /// </summary>
  private const string TempPath = "/tmp/el-cell-uploads";

  private readonly ILogger<SSHServerUpdater> _logger;
  private readonly IServerAdminSettings _serverAdminSettings;
  private readonly IScriptRunner _scriptRunner;
  /// <summary>
  /// Factory that CreateSshRunner calls once per handler with the chosen host, user and password.
  /// </summary>
  private readonly Func<SSHRunnerConfig, ISSHRunner> _sshRunner;
  private readonly IVersionNumbers _versionNumber;

  public SSHServerUpdater(ILogger<SSHServerUpdater> logger, IServerAdminSettings serverAdminSettings, IScriptRunner scriptRunner, Func<SSHRunnerConfig, ISSHRunner> sshRunnerFactory, IVersionNumbers versionNumber)
  {
    _logger = logger;
    _serverAdminSettings = serverAdminSettings;
    _scriptRunner = scriptRunner;
    _sshRunner = sshRunnerFactory;
    _versionNumber = versionNumber;
  }

  [SupportedOSPlatform("linux")]
  public Task<ICommandResult> HandleAsync(CommandContext<AutomaticUpdateCommand> context)
  {
    var command = context.Command;
    try
    {
      // The attribute only informs analyzers; this runtime check enforces the platform, and the
      // exception is caught, logged and rethrown below.
      if (!OperatingSystem.IsLinux())
      {
        throw new NotSupportedException("Only Linux is supported.");
      }

      _logger.LogInformation("Starting automatic update");

      // Only logs; the fallback to the settings password happens in CreateSshRunner.
      if (string.IsNullOrWhiteSpace(command.RootPassword))
      {
        _logger.LogDebug("Using default password for update");
      }
      var absolutePathForUpdateScript = AutomaticUpdateScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();
      // Not awaited, so the handler returns Ok as soon as the script is launched, and a failure of
      // the script does not change that result.
      CreateSshRunner(command.RootPassword).RunScriptOnHostAsync(
        absolutePathForUpdateScript,
        ServerConstants.ApplicationName,
        null,
        true).DoNotWait(_logger, $"Executing {absolutePathForUpdateScript} on host");
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Automatic update failed");
      throw;
    }
    
    return Task.FromResult<ICommandResult>(CommandResult.Ok());
  }

  [SupportedOSPlatform("linux")]
  public async Task<SingleResult<string>> HandleAsync(QueryContext<GetAvailableVersionQuery> context)
  {
    var command = context.Query;
    try
    {
      if (!OperatingSystem.IsLinux())
      {
        throw new NotSupportedException("Only Linux is supported.");
      }

      _logger.LogTrace("Reading available server version from apt");

      const string rawApt = "apt-cache policy elserver | grep -P '\\d+\\.\\d+\\.\\d+\\.\\d+' -o | sort -t. -k 1,1n -k 2,2n -k 3,3n -k 4,4n | tail -1";

      var runner = CreateSshRunner(command.RootPassword);
      var runRawApt = await runner.RunCommandOnHostAsync(rawApt).ConfigureAwait(false);
      // Output is returned only if it parses as a Version; anything else, including empty output,
      // yields an empty string.
      if (runRawApt.Success && Version.TryParse(runRawApt.Output, out _))
      {
        return runRawApt.Output;
      }

      _logger.LogWarning("Reading available server version from apt was not successful: {Error}", runRawApt.Error);
      return string.Empty;
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Reading available server version from apt failed");
      throw;
    }
  }

  [SupportedOSPlatform("linux")]
  public async Task<ICommandResult> HandleAsync(CommandContext<CheckAutomaticUpdatePossibleCommand> context)
  {
    var command = context.Command;
    try
    {
      if (!OperatingSystem.IsLinux())
      {
        throw new NotSupportedException("Only Linux is supported.");
      }

      _logger.LogTrace("Checking online for available server versions using apt");

      if (string.IsNullOrWhiteSpace(command.RootPassword))
      {
        _logger.LogDebug("Using default password for checking available version online");
      }

      const string updateApt = "apt-get update";

      var updateRunner = CreateSshRunner(command.RootPassword);
      // apt-get update refreshes the package lists, so a later GetAvailableVersionQuery can see
      // newer versions; a failure is returned as a failed result carrying the error, not thrown.
      var runUpdateApt = await updateRunner.RunCommandOnHostAsync(updateApt).ConfigureAwait(false);
      if (!runUpdateApt.Success)
      {
        _logger.LogError("Checking online for available server versions using apt failed");
        return CommandResult.Fail(nameof(SSHServerUpdater), runUpdateApt.Error);
      }

      return CommandResult.Ok(nameof(SSHServerUpdater), runUpdateApt.Output);
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Checking online for available server versions using apt failed");
      throw;
    }
  }

  public Task<SingleResult<string>> HandleAsync(QueryContext<GetCurrentVersionQuery> context)
  {
    try
    {
      return Task.FromResult(_versionNumber.GetServerVersionNumber().ToString(4).ToSingleResult());
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Reading currently installed server versions failed");
      throw;
    }
  }
    
  [SupportedOSPlatform("linux")]
  public async Task<ICommandResult> HandleAsync(ManualUpdateCommand command)
  {
    try
    {
      if (!OperatingSystem.IsLinux())
      {
        throw new NotSupportedException("Only Linux is supported.");
      }

      // A null file name is rejected before any SSH work starts.
      if (command.Filename == null)
      {
        throw new Exception("filename is null");
      }

      _logger.LogTrace("Installing server manually from file {Filename}", command.Filename);

      if (string.IsNullOrWhiteSpace(command.RootPassword))
      {
        _logger.LogDebug("Using default password for update from deb archive");
      }

      var sshRunner = CreateSshRunner(command.RootPassword);
      string updateScriptPath;
      string updateFilePath;
      // Only file names ending with the archive name take the upgrade path.
      if (command.Filename.EndsWith(UpgradeFile))
      {
        // Checks the local file before upload; an invalid file is deleted, and the
        // ArgumentException reaches the catch below.
        await TestUpgradeFileAsync(command.Filename).ConfigureAwait(false);
        // The random folder keeps each extraction separate, while the archive itself is uploaded
        // to one fixed path in TempPath.
        var tempFolder = Path.Combine(TempPath, Path.GetRandomFileName());
        updateFilePath = Path.Combine(TempPath, UpgradeFile);
        updateScriptPath = Path.Combine(tempFolder, UpgradeScript);

        await sshRunner.UploadFileAsync(command.Filename, updateFilePath).ConfigureAwait(false);
        // Extraction must finish before chmod and the script run, so these steps are awaited in
        // order.
        // sudo covers only the first command of a line, so the folder is made in a call of its own
        // and tar still runs through sudo.
        var extractResult = await sshRunner.RunCommandOnHostAsync($"mkdir -p {tempFolder}").ConfigureAwait(false);
        // If mkdir fails, tar is skipped and the mkdir error is reported through the same result
        // variable.
        if (extractResult.Success)
        {
          extractResult = await sshRunner.RunCommandOnHostAsync($"tar xf {updateFilePath} -C {tempFolder}").ConfigureAwait(false);
        }
        if (!extractResult.Success)
        {
          _logger.LogError("Extracting {File} to {Folder} failed: {Error}", updateFilePath, tempFolder, extractResult.Error);
          return CommandResult.Fail(nameof(SSHServerUpdater), extractResult.Error);
        }
        // The script is expected at the top level of the extracted folder.
        var chmodResult = await sshRunner.RunCommandOnHostAsync($"chmod u+x {updateScriptPath}").ConfigureAwait(false);
        if (!chmodResult.Success)
        {
          _logger.LogError("Making {Script} executable failed: {Error}", updateScriptPath, chmodResult.Error);
          return CommandResult.Fail(nameof(SSHServerUpdater), chmodResult.Error);
        }
        // Launched without awaiting; the handler returns Ok while the upgrade script is still
        // running.
        sshRunner.RunCommandOnHostAsync($"{updateScriptPath}").DoNotWait(_logger, "run upgrade script");
      }
      else
      {
        var absolutePathForUpdateScript = ManualUpdateScriptFilePath.ConvertRelativePathToAbsolutePathForLocalFile();
        // Here the random name is the uploaded script file itself, not a folder.
        updateScriptPath = Path.Combine(TempPath, Path.GetRandomFileName());
        // The upload keeps the local file's name; Filename was checked for null above.
        updateFilePath = Path.Combine(TempPath, Path.GetFileName(command.Filename)!);

        await sshRunner.UploadFileAsync(absolutePathForUpdateScript, updateScriptPath).ConfigureAwait(false);
        await sshRunner.RunCommandOnHostAsync($"chmod u+x {updateScriptPath}").ConfigureAwait(false);
        await sshRunner.UploadFileAsync(command.Filename, updateFilePath).ConfigureAwait(false);
        // Only the file path is quoted, because it comes from the caller's file name; the script
        // path is built from TempPath and a random name.
        sshRunner.RunCommandOnHostAsync($"{updateScriptPath} {QuoteForShell(updateFilePath)}", noHup: true).DoNotWait(_logger, "run manual update script");
      }
    }
    catch (Exception e)
    {
      _logger.LogError(e, "Installing server manually from file {Filename} failed", command.Filename);
      throw;
    }
    
    // Ok means the update was started, not that it finished.
    return CommandResult.Ok();
  }

  [SupportedOSPlatform("linux")]
  private async Task TestUpgradeFileAsync(string file)
  {
    if (!OperatingSystem.IsLinux())
    {
      throw new NotSupportedException("Only Linux is supported.");
    }

    _logger.LogTrace("Testing upgrade file {File}", file);

    // Runs on the local system, not over SSH, because the file has not been uploaded yet. tar
    // fails on a file that is not an archive, and grep fails when no entry contains the script
    // name; either gives a non-success result.
    var runResult = await _scriptRunner.RunCommandOnTargetSystemAsync($"tar tf {QuoteForShell(file)} |grep {UpgradeScript}").ConfigureAwait(false);
    if (!runResult.Success)
    {
      _logger.LogDebug("{File} is no valid upgrade file, it is either no valid tgz or {Script} is missing inside", file, UpgradeScript);
      // The rejected local file is deleted before throwing.
      File.Delete(file);
      throw new ArgumentException($"{file} is no valid upgrade file. Error: {runResult.Error} Output: {runResult.Output}");
    }
  }

  /// <summary>
  /// Wraps the value in single quotes and rewrites each inner quote as close, escaped quote,
  /// reopen. Example: it's becomes 'it'\''s'.
  /// </summary>
  private static string QuoteForShell(string value) =>
    "'" + value.Replace("'", "'\\''") + "'";

  /// <summary>
  /// Null or empty falls back to the admin password from settings; a whitespace-only password is
  /// passed on unchanged.
  /// </summary>
  private ISSHRunner CreateSshRunner(string rootPassword) =>
    _sshRunner(new SSHRunnerConfig(
      ServerConstants.Hostname,
      _serverAdminSettings.User,
      string.IsNullOrEmpty(rootPassword) ? _serverAdminSettings.Password : rootPassword));
}
