/*
 * A sidebar button that holds no zoom logic of its own; a click is passed straight to the parent
 * through OnZoom.
 */
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public partial class ZoomNowButton : ComponentBase
{
    [Parameter]
    public string? CssClass { get; set; } = "";

    [Parameter]
    public EventCallback OnZoom { get; set; }

    /// <summary>
    /// If the parent supplied no OnZoom callback, invoking it completes without doing anything.
    /// </summary>
    private async Task OnZoomAsync()
    {
        await OnZoom.InvokeAsync().ConfigureAwait(false);
    }
}
