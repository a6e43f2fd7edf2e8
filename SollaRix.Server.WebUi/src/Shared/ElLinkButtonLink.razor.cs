/*
 * Renders a single anchor element styled with Bootstrap button classes. The classes, href, tab
 * order and aria state are derived from Color, Size and Enabled. The anchor carries the hotkey
 * data attributes and click handling. Its content is an optional icon before or after either Text
 * or ChildContent. The computed properties are read during BuildRenderTree, so each render
 * reflects the current parameters.
 */
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.WebUi.Shared.HotKeys;

namespace SollaRix.Server.WebUi.Shared
{
	public class ElLinkButtonLink : ComponentBase
	{
		[Parameter]
		public string? Href { get; set; }

		[Parameter]
		public string? Text { get; set; }

		[Parameter]
		public RenderFragment? ChildContent { get; set; }

		[Parameter]
		public EventCallback<MouseEventArgs> OnClick { get; set; }

		[Parameter]
		public ThemeColor Color { get; set; } = ThemeColor.Primary;

		[Parameter]
		public ButtonSize Size { get; set; }

		[Parameter]
		public bool Enabled { get; set; } = true;

		[Parameter]
		public string? CssClass { get; set; }

		[Parameter]
		public string? CssClassIcon { get; set; }

		[Parameter]
		public FontAwesomeIcon? Icon { get; set; }

		[Parameter]
		public ButtonIconPlacement IconPlacement { get; set; }

		[Parameter]
		public string? Target { get; set; }

		[Parameter]
		public string? Rel { get; set; }

		[Parameter]
		public string? DownloadFileName { get; set; }

		[Parameter]
		public string? Hotkey { get; set; } = string.Empty;

		[Parameter]
		public string HotkeyModifier { get; set; } = "alt";

		/// <summary>
		/// Default navigation is suppressed only when a handler is bound. A click without a handler
		/// follows the href.
		/// </summary>
		private bool PreventDefaultOnClick => OnClick.HasDelegate;
		/// <summary>
		/// -1 removes a disabled link from keyboard tab order.
		/// </summary>
		private int TabIndex => Enabled ? 0 : -1;
		/// <summary>
		/// Disabled links and blank Href values both fall back to "#", so the real target is not
		/// exposed while disabled.
		/// </summary>
		private string EffectiveHref => (Enabled && !string.IsNullOrWhiteSpace(Href)) ? Href! : "#";

		/// <summary>
		/// Empty color or size results are filtered out before joining. For example, Danger, Small
		/// and disabled give "btn btn-danger btn-sm disabled", while an unmapped color and default
		/// size give just "btn".
		/// </summary>
		private string CombinedButtonCss => string.Join(" ", new[]
		{
			"btn",
			GetColorCss(),
            GetSizeCss(),
			Enabled ? null : "disabled"
		}.Where(c => !string.IsNullOrWhiteSpace(c)));

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "a");
			builder.AddAttribute(1, "href", EffectiveHref);
			// Trim drops the trailing space left when CssClass is null or empty.
			builder.AddAttribute(2, "class", (CombinedButtonCss + " " + CssClass).Trim());
			builder.AddAttribute(3, "tabindex", TabIndex);
			// A null value makes Blazor omit the attribute, so aria-disabled appears only when
			// disabled.
			builder.AddAttribute(4, "aria-disabled", Enabled ? null : "true");
			builder.AddAttribute(5, "target", Target);
			builder.AddAttribute(6, "rel", Rel);
			builder.AddAttribute(7, "download", DownloadFileName);
			builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
			// Propagation is always stopped, so clicks never bubble to handlers on enclosing
			// elements.
			builder.AddEventStopPropagationAttribute(9, "onclick", true);
			builder.AddEventPreventDefaultAttribute(10, "onclick", PreventDefaultOnClick);
			builder.AddAttribute(11, "data-hotkey", Hotkey);
			builder.AddAttribute(12, "data-modifier", HotkeyModifier);
			builder.AddAttribute(13, "data-hotkey-display", HotKeyHelper.ToDisplayName(Hotkey));

			if (Icon != null && IconPlacement == ButtonIconPlacement.Start)
			{
				builder.OpenComponent<HxIcon>(14);
				builder.AddComponentParameter(15, "Icon", Icon);
				builder.AddComponentParameter(16, "CssClass", CssClassIcon);
				builder.CloseComponent();
				// The spacer span separates a leading icon from the text that follows.
				builder.AddMarkupContent(17, "\n\t\t<span class=\"hx-button-icon-text-spacer\"></span>");
			}

			// Non-whitespace Text wins over ChildContent. Whitespace-only Text falls back to
			// ChildContent, and if both are absent only the icon remains.
			if (!string.IsNullOrWhiteSpace(Text))
			{
				builder.AddContent(18, Text);
			}
			else if (ChildContent != null)
			{
				builder.AddContent(19, ChildContent);
			}

			if (Icon != null && IconPlacement == ButtonIconPlacement.End)
			{
				// Mirrors the leading case: the spacer goes before a trailing icon.
				builder.AddMarkupContent(20, "<span class=\"hx-button-icon-text-spacer\"></span>\n\t\t");
				builder.OpenComponent<HxIcon>(21);
				builder.AddComponentParameter(22, "Icon", Icon);
				builder.AddComponentParameter(23, "CssClass", CssClassIcon);
				builder.CloseComponent();
			}

			builder.CloseElement();
		}

		/// <summary>
		/// Any ThemeColor not listed maps to an empty string, which CombinedButtonCss then drops.
		/// </summary>
		private string GetColorCss() => Color switch
		{
			ThemeColor.Primary => "btn-primary",
			ThemeColor.Secondary => "btn-secondary",
			ThemeColor.Success => "btn-success",
			ThemeColor.Danger => "btn-danger",
			ThemeColor.Warning => "btn-warning",
			ThemeColor.Info => "btn-info",
			ThemeColor.Light => "btn-light",
			ThemeColor.Dark => "btn-dark",
			ThemeColor.Link => "btn-link",
			_ => ""
		};

		private string GetSizeCss() => Size switch
		{
			ButtonSize.Small => "btn-sm",
			ButtonSize.Large => "btn-lg",
			_ => string.Empty
		};
	}
}
