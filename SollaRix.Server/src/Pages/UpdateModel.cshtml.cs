/*
 * This Razor page model updates the server on Linux, either from an uploaded package file or
 * automatically from an online source. It can also check online for the newest version. Every POST
 * handler reports its outcome as a PageMessage in TempData under TempDataMessageName, then
 * redirects to /Update. The TempDateUpdateStartedName flag is set only when the updater accepted
 * the job. Both install paths require the factory-reset checkbox before anything else runs. The
 * GET handler sends non-Linux hosts to /index; otherwise it fills the mode, the root-user flag and
 * the version strings.
 */
using SollaRix.Server.Extensions;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate.Exceptions;
using SollaRix.Server.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace SollaRix.Server.Pages;

/// <summary>
/// Form value and multipart limits are raised to int.MaxValue, and the whole request is capped at
/// 1000*1024*1024 = 1,048,576,000 bytes, so large installation packages can be uploaded.
/// </summary>
[RequestFormLimits(ValueLengthLimit = int.MaxValue, MultipartBodyLengthLimit = int.MaxValue)]
[RequestSizeLimit(1000*1024*1024)]
public class UpdateModel : PageModel
{
    public const string ThisPageUrl = "/Update";
    public const string TempDataMessageName = "Message";
    public const string TempDateUpdateStartedName = "UpdateStarted";
    /// <summary>
    /// This exact file name is accepted, as well as any name ending in ".deb".
    /// </summary>
    private const string UpgradeFile = "upgrade2.0.tgz";

    private ILogger<UpdateModel> _logger;
    private readonly IServerUpdater _updater;

    /// <summary>
    /// The default is true. OnGetAsync sets it to false only when the query value is exactly
    /// "manual".
    /// </summary>
    public bool IsAutomaticModeSelected { get; set; } = true;
    public bool IsRunningAsRootUser { get; set; } = true;

    public UpdateModel(ILogger<UpdateModel> logger, IServerUpdater updater)
    {
        _logger = logger;
        _updater = updater;
    }

    public string CurrentServerVersion { get; set; }
    public string AvailableServerVersion { get; set; }
    public bool AutomaticUpdatePossible { get; set; }

    /// <summary>
    /// Checks run in a fixed order: factory reset confirmed, file present, file name accepted. The
    /// first failure redirects with its message and nothing is saved. Only after all three pass is
    /// the file written to the temp directory and handed to the updater with the password.
    /// </summary>
    public async Task<IActionResult> OnPostManualAsync(bool factoryReset, string rootPassword, IFormFile installationFile)
    {
        _logger.LogInformation("Manual update requested for {FileName}", installationFile?.FileName);

        if (!factoryReset)
        {
            TempData.Put(TempDataMessageName, CreateFactoryResetMandatoryMessage());
            return RedirectToPage(ThisPageUrl);
        }

        if (installationFile == null)
        {
            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Type = PageMessageType.Error,
                    Text = "Installation file is missing."
                });
            return RedirectToPage(ThisPageUrl);
        }

        // Only the client-supplied name is checked, and the check is case-sensitive: "pkg.deb"
        // passes, while "pkg.DEB" and "upgrade.tgz" do not. The updater judges the file contents
        // later, and its wrong-archive exceptions are caught below.
        if (!installationFile.FileName.EndsWith(".deb") && installationFile.FileName != UpgradeFile)
        {
            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Type = PageMessageType.Error,
                    Text = "The installation file has to be a \".deb\" file or \"upgrade2.0.tgz\"."
                });
            return RedirectToPage(ThisPageUrl);
        }

        try
        {
            string filePath = await SaveFileAsync(installationFile).ConfigureAwait(false);
            await _updater.InstallFromFileAsync(filePath, rootPassword).ConfigureAwait(false);
            // The flag is set only after InstallFromFileAsync returns without throwing.
            TempData.Put(TempDateUpdateStartedName, "true");
        }
        catch (WrongDebianArchiveException e)
        {
            _logger.LogError(e, "Manual update failed due to wrong debian archive");

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "File is not a debian archive.",
                    Type = PageMessageType.Error
                });
            return RedirectToPage(ThisPageUrl);
        }
        catch (WrongUpgradeFileException e)
        {
            _logger.LogError(e, "Manual upgrade failed due to wrong upgrade file");

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "File is not an upgrade file.",
                    Type = PageMessageType.Error
                });
            return RedirectToPage(ThisPageUrl);
        }
        catch (AuthenticationException e)
        {
            _logger.LogError(e, "Manual update failed due to authentication exception");
            AddAuthenticationErrorAlertForUser();
            return RedirectToPage(ThisPageUrl);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Manual update failed");

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "An error occured. Please check the logs.",
                    Type = PageMessageType.Error
                });
            return RedirectToPage(ThisPageUrl);
        }

        // This is reached only on success, because every catch block returns.
        TempData.Put(
            TempDataMessageName,
            new PageMessage
            {
                Text = $"Manual installation of {installationFile.FileName} started.",
                Type = PageMessageType.Info
            });
        return RedirectToPage(ThisPageUrl);
    }

    /// <summary>
    /// Writes the upload into the system temp directory and returns its full path. Path.GetFileName
    /// drops any directory part of the client name, and the result must still lie directly under
    /// the temp base path. For example, "../x.deb" becomes "x.deb", while a name that yields an
    /// empty file name throws InvalidOperationException.
    /// </summary>
    private async Task<string> SaveFileAsync(IFormFile file)
    {
        var targetLocation = Path.GetTempPath();
        if(!Directory.Exists(targetLocation))
        {
            Directory.CreateDirectory(targetLocation);
        }

        // The trailing separator is removed so that appending exactly one separator in the prefix
        // check below matches the base directory.
        var basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(targetLocation));
        var fileName = Path.GetFileName(file.FileName);
        var filePath = Path.GetFullPath(Path.Combine(basePath, fileName));
        if (string.IsNullOrEmpty(fileName)
            || !filePath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            throw new InvalidOperationException($"Invalid upload file name {file.FileName}");
        }

        _logger.LogDebug("Saving uploaded file {FileName} to {TargetLocation}", file.FileName, filePath);

        // FileMode.Create overwrites an existing file of the same name. The await using disposes
        // the stream before the path is returned.
        await using var fileStream = new FileStream(filePath, FileMode.Create);
        await file.CopyToAsync(fileStream).ConfigureAwait(false);

        return filePath;
    }

    private static PageMessage CreateFactoryResetMandatoryMessage()
    {
        return new PageMessage
        {
            Type = PageMessageType.Error,
            Text = "Factory reset is mandatory for an update."
        };
    }

    private void AddAuthenticationErrorAlertForUser()
    {
        TempData.Put(
            TempDataMessageName,
            new PageMessage
            {
                Text = "Authentication failed. Please check your password.",
                Type = PageMessageType.Error
            });
    }

    /// <summary>
    /// Requires the factory-reset confirmation, then asks the updater to start. Authentication
    /// failures get the password message and any other exception gets a generic one. Every path
    /// redirects.
    /// </summary>
    public async Task<IActionResult> OnPostAutomaticUpdateAsync(bool factoryReset, string rootPassword)
    {
        _logger.LogInformation("Automatic update request");

        if (!factoryReset)
        {
            TempData.Put(TempDataMessageName, CreateFactoryResetMandatoryMessage());
            return RedirectToPage(ThisPageUrl);
        }

        try
        {
            await _updater.StartAutomaticUpdateAsync(rootPassword).ConfigureAwait(false);

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "Automatic update started.",
                    Type = PageMessageType.Info
                });
            // The flag is set only when StartAutomaticUpdateAsync completed without throwing.
            TempData.Put(TempDateUpdateStartedName, "true");
        }
        catch (AuthenticationException e)
        {
            _logger.LogError(e, "Automatic update failed due to authentication exception");
            AddAuthenticationErrorAlertForUser();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Automatic update failed");

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "An error occurred. Please check the logs.",
                    Type = PageMessageType.Error
                });
        }

        return RedirectToPage(ThisPageUrl);
    }

    /// <summary>
    /// Triggers an online check, then reads back the version the updater now reports. A null
    /// version after a successful check is shown as an error; otherwise the version text is shown
    /// as success. Exceptions are handled the same way as in the automatic update handler.
    /// </summary>
    public async Task<IActionResult> OnPostCheckOnlineForAvailableVersionAsync(string rootPassword)
    {
        _logger.LogInformation("Check version online requested");

        try
        {
            await _updater.CheckOnlineForAvailableVersionAsync(rootPassword).ConfigureAwait(false);

            var availableVersion = await _updater.GetAvailableVersionAsync().ConfigureAwait(false);

            if (availableVersion is null)
            {
                TempData.Put(
                    TempDataMessageName,
                    new PageMessage
                    {
                        Text = "Could not check available version.",
                        Type = PageMessageType.Error
                    });
            }
            else
            {
                TempData.Put(
                    TempDataMessageName,
                    new PageMessage
                    {
                        Text = $"Newest available version is {availableVersion}.",
                        Type = PageMessageType.Success
                    });
            }

            return RedirectToPage(ThisPageUrl);
        }
        catch (AuthenticationException e)
        {
            _logger.LogError(e, "Automatic update failed due to authentication exception");
            AddAuthenticationErrorAlertForUser();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Automatic update failed");

            TempData.Put(
                TempDataMessageName,
                new PageMessage
                {
                    Text = "An error occurred. Please check the logs.",
                    Type = PageMessageType.Error
                });
        }

        return RedirectToPage(ThisPageUrl);
    }

    /// <summary>
    /// automatic is the raw query value. Anything but "manual", including null, selects automatic
    /// mode.
    /// </summary>
    public async Task<IActionResult> OnGetAsync(string automatic)
    {
        if(!OperatingSystem.IsLinux())
        {
            return RedirectToPage("/index");
        }

        IsAutomaticModeSelected = automatic != "manual";
        IsRunningAsRootUser = await _updater.IsRunningAsRootUserAsync().ConfigureAwait(false);
        // Null versions become null strings through ?., so the view gets no text for them.
        AvailableServerVersion = (await _updater.GetAvailableVersionAsync().ConfigureAwait(false))?.ToString();
        CurrentServerVersion = (await _updater.GetCurrentVersionAsync().ConfigureAwait(false))?.ToString();
        // This compares the version strings, not their order. "2.1.0" against "2.0.0" gives true,
        // while equal strings, or both null, give false.
        AutomaticUpdatePossible = AvailableServerVersion != CurrentServerVersion;

        return Page();
    }
}
