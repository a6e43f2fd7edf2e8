/*
 * Renders a tooltip-wrapped "Synchronize" switch bound to the IsSynchronized parameter. The
 * switch's new value is stored locally and then raised through IsSynchronizedChanged, which lets a
 * parent hold the flag with two-way binding. The tooltip describes it as synchronizing the x-axis
 * across charts that plot the same field.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public class SynchronizedButton : ComponentBase
{
	[Parameter] public string CssClass { get; set; } = "";

	[Parameter] public bool IsSynchronized { get; set; } = false;
	[Parameter] public EventCallback<bool> IsSynchronizedChanged { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElTooltip2>(0);
		builder.AddComponentParameter(1, "ShowDelay", 1);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<HxSwitch>(3);
			content.AddComponentParameter(4, "data-hotkey", "c");
			content.AddComponentParameter(5, "data-modifier", "ctrl-alt");
			content.AddComponentParameter(6, "Value", IsSynchronized);
			// HxSwitch needs this expression to know which property it edits. It must name the
			// same member as Value.
			content.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => IsSynchronized));
			// The bool overload forwards the switch's new state, so OnToggleAsync receives the
			// value to store.
			content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Func<bool, Task>)OnToggleAsync));
			content.AddComponentParameter(9, "Text", "Synchronize");
			content.CloseComponent();
		}));
		builder.AddComponentParameter(10, "TooltipTemplate", (RenderFragment)(tooltip =>
		{
			tooltip.AddMarkupContent(11, "<div class=\"text-center\">\n\t\t\tSynchronize x-axis on charts plotting the same field\n\t\t</div>");
		}));
		builder.CloseComponent();
	}

	private async Task OnToggleAsync(bool value)
	{
		// The value is assigned before the callback so the component's own render stays right even
		// when the parent ignores the change.
		IsSynchronized = value;
		await IsSynchronizedChanged.InvokeAsync(IsSynchronized).ConfigureAwait(false);
	}
}
