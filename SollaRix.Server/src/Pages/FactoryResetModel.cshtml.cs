/*
 * This Razor page model starts a factory reset and lets the view follow its progress. The POST
 * handler calls IFactoryReset, using the configured admin password when none is typed. It records
 * in TempData that a reset started and any error text, then redirects back to the page. The view
 * can poll GetLastResetLog for the latest run log as JSON. The plain GET fills the root-user flag
 * and the current server version for display.
 */
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Extensions;
using SollaRix.Server.Services.Contexts.SystemContext.Services.FactoryReset;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerUpdate;
using SollaRix.Server.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.FactoryReset;

namespace SollaRix.Server.Pages;

public class FactoryResetModel : PageModel
{
    private const string ThisPage = "/factoryReset";
    private readonly ILogger<FactoryResetModel> _logger;
    private readonly IFactoryReset _factoryReset;
    private readonly IServerUpdater _updater;
    private readonly IServerAdminSettings _adminSettings;

    public const string ResultKey = "Result";
    public const string ResetStartedKey = "ResetStarted";

    public FactoryResetModel(ILogger<FactoryResetModel> logger,
        IFactoryReset factoryReset,
        IServerUpdater updater,
        IServerAdminSettings adminSettings)
    {
        _logger = logger;
        _factoryReset = factoryReset;
        _updater = updater;
        _adminSettings = adminSettings;
    }

    public async Task<IActionResult> OnPostFactoryResetAsync(string rootPassword)
    {
        _logger.LogInformation("Doing Factory Reset...");
        // The started flag is stored before the attempt, so it is set even when the reset throws.
        // After the redirect the view can see both the flag and the error message.
        TempData.Put(ResetStartedKey, "true");

        try
        {
            // Empty or whitespace-only input counts as no password.
            if (string.IsNullOrWhiteSpace(rootPassword))
            {
                _logger.LogDebug("Using default password for factory reset");
                rootPassword = _adminSettings.Password;
            }

            await _factoryReset.FactoryResetAsync(new FactoryResetCommand { RootPassword = rootPassword }).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Any exception is caught and turned into an error PageMessage holding its message, so
            // the handler always ends in a redirect, never an error response.
            _logger.LogError(e, "Factory reset failed");
            TempData.Put(ResultKey, new PageMessage
            {
                Text = $"An Exception occurred: {e.Message}",
                Type = PageMessageType.Error
            });
        }

        return RedirectToPage(ThisPage);
    }

    /// <summary>
    /// Should be called by the view to check the logs of the current factory reset process
    /// </summary>
    public async Task<IActionResult> OnGetGetLastResetLogAsync()
    {
        RunCommandResult lastReset = await _factoryReset.GetLastLogAsync().ConfigureAwait(false);
        // The JSON shape is { lastReset: ... }, wrapping the RunCommandResult.
        return new JsonResult(new {
            lastReset
        });
    }

    public async Task<IActionResult> OnGetAsync()
    {
        // Both values come from the updater one after the other before the page renders.
        IsRunningAsRootUser = await _updater.IsRunningAsRootUserAsync().ConfigureAwait(false);
        CurrentServerVersion = await _updater.GetCurrentVersionAsync().ConfigureAwait(false);

        return Page();
    }

    public bool IsRunningAsRootUser { get; private set; }

    public Version CurrentServerVersion { get; private set; }
}
