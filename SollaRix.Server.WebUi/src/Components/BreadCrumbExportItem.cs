/*
 * Renders one breadcrumb entry as the separator text followed by a link button that shows Text. A
 * click awaits the parent's OnLinkClick callback and then navigates to Path, so the parent's
 * handler finishes before the route changes.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace SollaRix.Server.WebUi.Components;

public class BreadCrumbExportItem : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The separator is written as plain text ahead of the button; OnParametersSet has already
        // turned a null Separator into "/".
        __builder.AddContent(0, Separator);
        __builder.OpenComponent<Shared.ElLinkButton>(1);
        __builder.AddComponentParameter(2, "CssClass", (object)"py-0 px-1");
        __builder.AddComponentParameter(3, "Text", (object)RuntimeHelpers.TypeCheck<string>(Text));
        __builder.AddComponentParameter(4, "Color", (object)RuntimeHelpers.TypeCheck<ThemeColor>(ThemeColor.Link));
        __builder.AddComponentParameter(5, "OnClick", (object)RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(OnClickInternalAsync))));
        __builder.AddComponentParameter(6, "NavigationPath", (object)RuntimeHelpers.TypeCheck<string>(Path));
        __builder.CloseComponent();
    }

    [Parameter]
    [EditorRequired]
    public required string Path { get; set; }

    [Parameter]
    public required string Text { get; set; }

    [Parameter]
    public string Separator { get; set; }

    [Parameter]
    public EventCallback<int> OnLinkClick { get; set; }

    protected override void OnParametersSet()
    {
        if (Separator == null)
        {
            Separator = "/";
        }
    }

    private async Task OnClickInternalAsync()
    {
        // The callback is invoked without an argument; if it throws, the navigation below is
        // skipped.
        await OnLinkClick.InvokeAsync().ConfigureAwait(true);
        // Navigates on the client and adds a history entry, with no forced reload and no replace.
        NavigationManager.NavigateTo(Path, false, false);
    }

    [Inject]
    private NavigationManager NavigationManager { get; set; }
}
