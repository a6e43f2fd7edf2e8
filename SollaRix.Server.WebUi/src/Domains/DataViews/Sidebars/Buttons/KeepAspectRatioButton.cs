/*
 * Renders a labelled on/off switch inside an ElTooltip2 wrapper that chooses between a 2:1 aspect
 * ratio and full height. The switch shows the IsAspectRatio21 parameter. Each toggle negates that
 * value and reports it through IsAspectRatio21Changed, so a parent can bind it two-way. The static
 * AspectRatios table pairs each mode's label with a CSS class. AspectRatio and GetCss both read
 * that table by the flag, with true meaning the first entry and false the second, so the order of
 * the entries matters.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Buttons;

public class KeepAspectRatioButton : ComponentBase
{
	[Parameter] public string CssClass { get; set; } = "";

	[Parameter] public bool IsAspectRatio21 { get; set; } = true;
	[Parameter] public EventCallback<bool> IsAspectRatio21Changed { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The sequence numbers are fixed literals that Blazor's diff uses to match frames between
		// renders, so they must stay unique within this method.
		builder.OpenComponent<ElTooltip2>(0);
		builder.AddComponentParameter(1, "ShowDelay", 1);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
		{
			content.OpenComponent<HxSwitch>(3);
			content.AddComponentParameter(4, "data-hotkey", "c");
			content.AddComponentParameter(5, "data-modifier", "ctrl-alt");
			content.AddComponentParameter(6, "Value", IsAspectRatio21);
			content.AddComponentParameter(7, "ValueExpression", (Expression<Func<bool>>)(() => IsAspectRatio21));
			// The Func<Task> cast picks the parameterless overload, so the bool the switch sends
			// is dropped and OnToggleAsync negates the current value instead.
			content.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<bool>(this, (Func<Task>)OnToggleAsync));
			content.AddComponentParameter(9, "TextCssClass", "text-nowrap");
			content.AddComponentParameter(10, "Text", AspectRatios[0].Name);
			content.CloseComponent();
		}));
		builder.AddComponentParameter(11, "TooltipTemplate", (RenderFragment)(tooltip =>
		{
			tooltip.AddMarkupContent(12, "<div class=\"text-center\">\n\t\t\tChange the aspect ration between 2:1 and full height\n\t\t</div>");
		}));
		builder.CloseComponent();
	}

	private async Task OnToggleAsync()
	{
		// Changing the local copy first keeps the next render right even if the parent does not
		// pass the new value back.
		IsAspectRatio21 = !IsAspectRatio21;
		await IsAspectRatio21Changed.InvokeAsync(IsAspectRatio21).ConfigureAwait(false);
	}

	public KeepAspectRatioButton.MyAspectRatio AspectRatio
	{
		// For example, true gives the "2:1 Aspect Ratio" entry and false gives "Full Height".
		get { return IsAspectRatio21 ? AspectRatios.First() : AspectRatios.Last(); }
	}

	/// <summary>
	/// Index 0 must stay the 2:1 entry and index 1 the full-height entry, because both AspectRatio
	/// and GetCss rely on that order.
	/// </summary>
	public static readonly KeepAspectRatioButton.MyAspectRatio[] AspectRatios =
		[
			new ("2:1 Aspect Ratio",  "aspect-ratio-2-1"),
			new ("Full Height",       "aspect-ratio-full-height")
		];

	public record MyAspectRatio(string Name, string Style)
	{
	}

	/// <summary>
	/// This is static, so callers can get the class without an instance; GetCss(false), for
	/// example, returns "aspect-ratio-full-height".
	/// </summary>
	public static string GetCss(bool isAspectRatio21)
	{
		return isAspectRatio21 ? AspectRatios[0].Style : AspectRatios[1].Style;
	}
}
