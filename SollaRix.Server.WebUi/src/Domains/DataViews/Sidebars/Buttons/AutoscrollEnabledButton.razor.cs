/*
 * Renders a labelled on/off switch inside an ElTooltip2 and reports each change to the parent
 * through the IsAutoscrollEnabled and IsAutoscrollEnabledChanged pair, so a parent can bind to it
 * with @bind-IsAutoscrollEnabled. When the switch flips, OnToggleAsync stores the new value
 * locally and then raises the callback.
 */
using System.Linq.Expressions;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public class AutoscrollEnabledButton : ComponentBase
{
    [Parameter]
    public string CssClass { get; set; } = "";

    [Parameter]
    public bool IsAutoscrollEnabled { get; set; }

    [Parameter]
    public EventCallback<bool> IsAutoscrollEnabledChanged { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals because Blazor's diffing matches render frames by
        // them, so each must stay unique and unchanged between renders.
        builder.OpenComponent<ElTooltip2>(0);
        builder.AddComponentParameter(1, "ShowDelay", 1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<HxSwitch>(3);
            content.AddComponentParameter(4, "data-hotkey", "c");
            content.AddComponentParameter(5, "data-modifier", "ctrl-alt");
            content.AddComponentParameter(6, "Value", IsAutoscrollEnabled);
            // Blazor-style input components use this expression to identify the bound field, so it
            // must point at the same property passed as Value.
            content.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => IsAutoscrollEnabled));
            content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, OnToggleAsync));
            content.AddComponentParameter(9, "Text", "Autoscroll");
            content.CloseComponent();
        }));
        builder.AddAttribute(10, "TooltipTemplate", (RenderFragment)(tooltip =>
        {
            tooltip.AddMarkupContent(11, "<div class=\"text-center\">\n\t\t\tFollow the latest data in all charts\n\t\t</div>");
        }));
        builder.CloseComponent();
    }

    private async Task OnToggleAsync(bool value)
    {
        // The local copy is updated first so the switch keeps showing the new state even when the
        // parent does not pass a value back.
        IsAutoscrollEnabled = value;

        await IsAutoscrollEnabledChanged.InvokeAsync(IsAutoscrollEnabled).ConfigureAwait(false);
    }
}
