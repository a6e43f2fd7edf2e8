/*
 * Renders a Havit HxButton, optionally wrapped in an ElTooltip2 inside an inline-block div, and
 * passes the component's own parameters through to it. On every render BuildRenderTree picks one
 * of three branches: a custom tooltip fragment, a plain tooltip string, or no tooltip at all. The
 * two tooltip branches pass the same button settings and differ only in what the tooltip shows.
 * Where CssClass ends up depends on the branch, and the tab index comes from Color rather than
 * from the caller.
 */
using SollaRix.Server.WebUi.Shared.HotKeys;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.WebUi.Shared;

public class ElButton : ComponentBase
{
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		// TooltipTemplate takes precedence, so when both it and Tooltip are set only the template
		// is shown. Setting ToolTipVisible to false skips both tooltip branches and renders the
		// bare button, even when tooltip content exists.
		if (TooltipTemplate != null && ToolTipVisible)
		{
			__builder.OpenElement(0, "div");
			// In the tooltip branches CssClass goes on the wrapper div, not on the button, so
			// layout or margin classes position the whole tooltip target. d-inline-block keeps the
			// wrapper from taking the full width a plain block div would.
			__builder.AddAttribute(1, "class", "d-inline-block " + CssClass);
			__builder.OpenComponent<ElTooltip2>(2);
			// TooltipDelay (default 1) and TooltipPlacement (default Auto) are passed to
			// ElTooltip2 unchanged.
			__builder.AddComponentParameter(3, "ShowDelay", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(TooltipDelay));
			__builder.AddComponentParameter(4, "TooltipPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(TooltipPlacement));
			__builder.AddAttribute(5, "TooltipTemplate", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				__builder2.AddContent(6, TooltipTemplate);
			});
			__builder.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				__builder2.OpenComponent<HxButton>(8);
				__builder2.AddComponentParameter(9, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Text));
				__builder2.AddComponentParameter(10, "CssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClassButton));
				__builder2.AddComponentParameter(11, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color));
				// The caller's OnClick is handed through to HxButton, so this component adds no
				// click logic of its own.
				__builder2.AddComponentParameter(12, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, OnClick)));
				// tabindex and the data-* values are passed under their HTML attribute names
				// rather than as named HxButton parameters.
				__builder2.AddComponentParameter(13, "tabindex", TabIndex);
				// Hotkey and HotkeyModifier are only exposed as data attributes, and nothing here
				// listens for keys. data-hotkey-display carries HotKeyHelper.ToDisplayName's
				// result for the same Hotkey.
				__builder2.AddComponentParameter(14, "data-hotkey", Hotkey);
				__builder2.AddComponentParameter(15, "data-modifier", HotkeyModifier);
				__builder2.AddComponentParameter(16, "data-hotkey-display", HotKeyHelper.ToDisplayName(Hotkey));
				__builder2.AddComponentParameter(17, "IconCssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClassIcon));
				__builder2.AddComponentParameter(18, "IconPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(IconPlacement));
				__builder2.AddComponentParameter(19, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size));
				__builder2.AddComponentParameter(20, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Icon));
				__builder2.AddComponentParameter(21, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Enabled));
				// ChildContent is passed on as the button's own child content alongside Text.
				__builder2.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3)
				{
					__builder3.AddContent(23, ChildContent);
				});
				__builder2.CloseComponent();
			});
			__builder.CloseComponent();
			__builder.CloseElement();
		}
		else if (!Tooltip.IsNullOrWhiteSpace() && ToolTipVisible)
		{
			__builder.OpenElement(24, "div");
			__builder.AddAttribute(25, "class", "d-inline-block " + CssClass);
			__builder.OpenComponent<ElTooltip2>(26);
			__builder.AddComponentParameter(27, "ShowDelay", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(TooltipDelay));
			__builder.AddComponentParameter(28, "TooltipPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(TooltipPlacement));
			__builder.AddAttribute(29, "TooltipTemplate", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				// The text-center wrapper centres the tooltip text, whereas the template branch
				// leaves layout to the caller's fragment.
				__builder2.OpenElement(30, "div");
				__builder2.AddAttribute(31, "class", "text-center");
				__builder2.AddContent(32, Tooltip);
				__builder2.CloseElement();
			});
			__builder.AddAttribute(33, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				__builder2.OpenComponent<HxButton>(34);
				__builder2.AddComponentParameter(35, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Text));
				__builder2.AddComponentParameter(36, "tabindex", TabIndex);
				__builder2.AddComponentParameter(37, "data-hotkey", Hotkey);
				__builder2.AddComponentParameter(38, "data-modifier", HotkeyModifier);
				__builder2.AddComponentParameter(39, "data-hotkey-display", HotKeyHelper.ToDisplayName(Hotkey));
				__builder2.AddComponentParameter(40, "CssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClassButton));
				__builder2.AddComponentParameter(41, "IconCssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClassIcon));
				__builder2.AddComponentParameter(42, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color));
				__builder2.AddComponentParameter(43, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, OnClick)));
				__builder2.AddComponentParameter(44, "IconPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(IconPlacement));
				__builder2.AddComponentParameter(45, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size));
				__builder2.AddComponentParameter(46, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Icon));
				__builder2.AddComponentParameter(47, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Enabled));
				__builder2.AddAttribute(48, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder3)
				{
					__builder3.AddContent(49, ChildContent);
				});
				__builder2.CloseComponent();
			});
			__builder.CloseComponent();
			__builder.CloseElement();
		}
		else
		{
			// Without a tooltip there is no wrapper div, so CssClass is merged into the button's
			// own class list instead.
			__builder.OpenComponent<HxButton>(50);
			__builder.AddComponentParameter(51, "Text", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Text));
			// Example: CssClass "ms-2" and CssClassButton "w-100" give "ms-2 w-100". A null
			// CssClass joins as empty, giving " w-100", which is still a usable class list.
			__builder.AddComponentParameter(52, "CssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClass + " " + CssClassButton));
			__builder.AddComponentParameter(53, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Color));
			__builder.AddComponentParameter(54, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, OnClick)));
			__builder.AddComponentParameter(55, "IconCssClass", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(CssClassIcon));
			__builder.AddComponentParameter(56, "IconPlacement", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(IconPlacement));
			__builder.AddComponentParameter(57, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Icon));
			__builder.AddComponentParameter(58, "Size", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Size));
			__builder.AddComponentParameter(59, "tabindex", TabIndex);
			__builder.AddComponentParameter(60, "data-hotkey", Hotkey);
			__builder.AddComponentParameter(61, "data-hotkey-display", HotKeyHelper.ToDisplayName(Hotkey));
			__builder.AddComponentParameter(62, "data-modifier", HotkeyModifier);
			__builder.AddComponentParameter(63, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Enabled));
			__builder.AddAttribute(64, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)delegate(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			{
				__builder2.AddContent(65, ChildContent);
			});
			__builder.CloseComponent();
		}
	}

	[Parameter]
	public RenderFragment ChildContent { get; set; }

	[Parameter]
	public FontAwesomeIcon Icon { get; set; }

	[Parameter]
	public ButtonIconPlacement IconPlacement { get; set; }

	[Parameter]
	public EventCallback<MouseEventArgs> OnClick { get; set; }

	[Parameter]
	public ThemeColor Color { get; set; }

	[Parameter]
	public string Text { get; set; }

	[Parameter]
	public string CssClass { get; set; }

	[Parameter]
	public string CssClassIcon { get; set; }

	[Parameter]
	public string CssClassButton { get; set; }

	[Parameter]
	public string Tooltip { get; set; }

	[Parameter]
	public ButtonSize Size { get; set; }

	[Parameter]
	public RenderFragment TooltipTemplate { get; set; }

	/// <summary>
	/// Link-coloured buttons get tabindex -1 and are skipped by Tab navigation, while every other
	/// colour gets 0 and stays in the normal tab order. Example: ElCancelButton's ThemeColor.Light
	/// yields 0.
	/// </summary>
	private int TabIndex => Color != ThemeColor.Link ? 0 : -1;

	/// <summary>
	/// Passed to HxButton as Enabled in all three branches. It defaults to true, so a button is
	/// active unless disabled explicitly.
	/// </summary>
	[Parameter]
	public bool Enabled { get; set; } = true;

	[Parameter]
	public TooltipPlacement TooltipPlacement { get; set; } = TooltipPlacement.Auto;

	[Parameter]
	public int TooltipDelay { get; set; } = 1;

	/// <summary>
	/// Acts as a switch over both tooltip forms. When false, the bare button renders with CssClass
	/// moved onto it.
	/// </summary>
	[Parameter]
	public bool ToolTipVisible { get; set; } = true;

	/// <summary>
	/// Empty by default, so data-hotkey is still emitted, but empty, when no hotkey is set.
	/// </summary>
	[Parameter]
	public string Hotkey { get; set; } = string.Empty;

	/// <summary>
	/// The modifier name written to data-modifier; it is emitted even when Hotkey is empty.
	/// </summary>
	[Parameter]
	public string HotkeyModifier { get; set; } = "alt";
}
