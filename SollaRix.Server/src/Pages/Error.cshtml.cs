/*
 * Razor error page model that shows the current request's identifier, with response caching turned
 * off.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Pages;

[ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
public class ErrorModel(ILogger<ErrorModel> logger) : PageModel
{
    private readonly ILogger<ErrorModel> _logger = logger;

    public string? RequestId { get; set; }

    public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);

    public void OnGet()
    {
        // Uses the running Activity's Id when there is one, otherwise the per-request trace
        // identifier; ShowRequestId is true whenever the chosen value is non-empty.
        RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier;
    }
}
