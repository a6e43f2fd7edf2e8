/*
 * Renders a tooltip-wrapped switch that toggles between full data and a 10% sample. The state is
 * the nullable SamplingRate parameter. The switch shows on only while that rate is 0.1. Toggling
 * stores 0.1 or null and sends the result through OnSamplingRateChanged.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public class SamplingButton : ComponentBase
{
	[Parameter] public string CssClass { get; set; } = "";
	[Parameter] public double? SamplingRate { get; set; } = default;
	[Parameter] public EventCallback<double?> OnSamplingRateChanged { get; set; }

	/// <summary>
	/// This is an exact comparison with the literal 0.1, so null or any other rate, such as 0.25,
	/// shows the switch as off.
	/// </summary>
	private bool Is10Percent => SamplingRate == 0.1;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElTooltip2>(0);
		builder.AddComponentParameter(1, "ShowDelay", 1);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<HxSwitch>(3);
			content.AddComponentParameter(4, "Value", Is10Percent);
			content.AddComponentParameter(5, "ValueExpression", (Expression<Func<bool>>)(() => Is10Percent));
			// The Func<bool, Task> cast picks the overload that passes the switch's new value into
			// OnToggleAsync.
			content.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Func<bool, Task>)OnToggleAsync));
			content.AddComponentParameter(7, "Text", "10% Sample");
			content.CloseComponent();
		}));
		builder.AddComponentParameter(8, "TooltipTemplate", (RenderFragment)(tooltip =>
		{
			tooltip.AddMarkupContent(9, "<div class=\"text-center\">\n\t\t\t\tToggle between full data and 10% sampling to improve performance\n\t\t\t</div>");
		}));
		builder.CloseComponent();
	}

	private async Task OnToggleAsync(bool active)
	{
		// For double?, default is null, so switching off clears the rate rather than setting it to
		// 0.
		SamplingRate = active ? 0.1 : default;
		await OnSamplingRateChanged.InvokeAsync(SamplingRate).ConfigureAwait(false);
	}
}
