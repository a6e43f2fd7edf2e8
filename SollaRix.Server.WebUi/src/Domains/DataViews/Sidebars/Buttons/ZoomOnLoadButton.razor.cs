/*
 * A toggle whose IsZoomOnLoad and IsZoomOnLoadChanged pair lets a parent bind the flag two ways
 * and be notified on every change.
 */
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public partial class ZoomOnLoadButton : ComponentBase
{
    [Parameter]
    public string? CssClass { get; set; } = "";

    [Parameter]
    public bool IsZoomOnLoad { get; set; }

    [Parameter]
    public EventCallback<bool> IsZoomOnLoadChanged { get; set; }

    private async Task OnToggleAsync(bool value)
    {
        // The local value is set first so the toggle shows the new state even before the parent
        // re-renders.
        IsZoomOnLoad = value;
        await IsZoomOnLoadChanged.InvokeAsync(IsZoomOnLoad).ConfigureAwait(false);
    }
}
