/*
 * Renders a tooltip-wrapped "Show Sidebar" switch bound to the IsShowingSidebar parameter. The
 * switch's value change is wired to a parameterless handler. That handler negates the current flag
 * and reports it through IsShowingSidebarChanged, so a parent can bind the flag two-way.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public class ShowSidebarButton : ComponentBase
{
	[Parameter] public string CssClass { get; set; } = "";

	[Parameter] public bool IsShowingSidebar { get; set; } = false;
	[Parameter] public EventCallback<bool> IsShowingSidebarChanged { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElTooltip2>(0);
		builder.AddComponentParameter(1, "ShowDelay", 1);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<HxSwitch>(3);
			content.AddComponentParameter(4, "Value", IsShowingSidebar);
			content.AddComponentParameter(5, "ValueExpression", (Expression<Func<bool>>)(() => IsShowingSidebar));
			// The Func<Task> cast selects the parameterless overload, so the value the switch
			// reports is ignored and the handler relies on negation.
			content.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Func<Task>)OnToggleAsync));
			content.AddComponentParameter(7, "Text", "Show Sidebar");
			content.CloseComponent();
		}));
		builder.AddComponentParameter(8, "TooltipTemplate", (RenderFragment)(tooltip =>
		{
			tooltip.AddMarkupContent(9, "<div class=\"text-center\">\n\t\t\tShow sidebar with status information about the script execution\n\t\t</div>");
		}));
		builder.CloseComponent();
	}

	private async Task OnToggleAsync()
	{
		// For example, a false flag becomes true and the callback receives true. This works only
		// while the local flag matches what the switch shows.
		IsShowingSidebar = !IsShowingSidebar;
		await IsShowingSidebarChanged.InvokeAsync(IsShowingSidebar).ConfigureAwait(false);
	}
}
