/*
 * This Razor page model restarts the server. The POST handler passes a root password to
 * IServerRestart, using the configured admin password when the field is blank. It marks in
 * TempData that a restart was triggered and stores an error message if the call throws. It always
 * redirects back to /serverRestart. The view polls GetLastRestartLog for the latest run log as
 * JSON.
 */
using SollaRix.Server.Contract.Infrastructure.Settings;
using SollaRix.Server.Extensions;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerRestart;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;
using SollaRix.Server.Services.Contexts.SystemContext.Services.ServerRestart;
using SollaRix.Server.ViewModels;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace SollaRix.Server.Pages;

public class ServerRestartModel : PageModel
{
    private const string ThisPage = "/serverRestart";
    private readonly ILogger<ServerRestartModel> _logger;
    private readonly IServerAdminSettings _serverAdminSettings;
    private readonly IServerRestart _serverRestart;

    public const string ResultKey = "Result";
    public const string RestartTriggeredKey = "RestartTriggered";

    public ServerRestartModel(ILogger<ServerRestartModel> logger,
        IServerAdminSettings serverAdminSettings,
        IServerRestart serverRestart)
    {
        _logger = logger;
        _serverAdminSettings = serverAdminSettings;
        _serverRestart = serverRestart;
    }

    public IActionResult OnGet() {
        return Page();
    }

    public async Task<IActionResult> OnPostServerRestartAsync(string rootPassword)
    {
        _logger.LogInformation("Doing Server Restart...");
        // The flag is set before the call, so the view sees it after the redirect whether or not
        // the restart succeeded.
        TempData.Put(RestartTriggeredKey, "true");

        try
        {
            // Blank or whitespace-only input falls back to the configured password.
            if (string.IsNullOrWhiteSpace(rootPassword))
            {
                _logger.LogDebug("Using default password for server restart");
                rootPassword = _serverAdminSettings.Password;
            }

            await _serverRestart.ServerRestartAsync(new ServerRestartCommand { RootPassword = rootPassword }).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Every failure ends here. The exception message is shown to the user and the request
            // still redirects.
            _logger.LogError(e, "Server Restart failed");
            TempData.Put(ResultKey, new PageMessage
            {
                Text = $"An Exception occurred: {e.Message}",
                Type = PageMessageType.Error
            });
        }

        return RedirectToPage(ThisPage);
    }

    /// <summary>
    /// Should be called by the view to check the logs of the current server restart process
    /// </summary>
    public async Task<IActionResult> OnGetGetLastRestartLogAsync()
    {
        RunCommandResult lastRestart = await _serverRestart.GetLastLogAsync().ConfigureAwait(false);
        // The JSON shape is { lastRestart: ... }.
        return new JsonResult(new
        {
            lastRestart
        });
    }
}
