/*
 * Renders a link-styled button, wrapped in an ElTooltip2 when a tooltip is configured and visible,
 * or on its own otherwise. BuildRenderTree picks the path. RenderLink forwards this component's
 * parameters to ElLinkButtonLink, which draws the anchor. RenderTooltipContent supplies the
 * tooltip body. Both private methods are passed to ElTooltip2 as RenderFragment delegates, so they
 * run when the tooltip renders them, not inside this method.
 */
namespace SollaRix.Server.WebUi.Shared
{
	using SollaRix.Server.WebUi.Shared.Icons;
	using Havit.Blazor.Components.Web.Bootstrap;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Web;
	using global::SollaRix.Server.Utils.Common.Extensions;
	using global::SollaRix.Server.WebUi.Shared.TooltipsAndOthers;

	public class ElLinkButton : ComponentBase
	{
		[Parameter, EditorRequired]
		public required string NavigationPath { get; set; }

		[Parameter]
		public EventCallback<MouseEventArgs> OnClick { get; set; }

		[Parameter]
		public FontAwesomeIcon? Icon { get; set; }

		[Parameter]
		public string? Text { get; set; }
		
		[Parameter]
		public string? Target { get; set; }

		[Parameter]
		public string? Rel { get; set; }

		[Parameter]
		public string? DownloadFileName { get; set; }

		[Parameter]
		public RenderFragment? ChildContent { get; set; }

		[Parameter]
		public ButtonSize Size { get; set; }

		/// <summary>
		/// Defaults to Link, while ElLinkButtonLink defaults to Primary. This component always
		/// passes its own value, so the inner default never applies here.
		/// </summary>
		[Parameter]
		public ThemeColor Color { get; set; } = ThemeColor.Link;

		[Parameter]
		public bool Enabled { get; set; } = true;

		[Parameter]
		public string? CssClass { get; set; }

		[Parameter]
		public string? CssClassIcon { get; set; }

		[Parameter]
		public string? CssClassTooltip { get; set; }

		[Parameter]
		public ButtonIconPlacement IconPlacement { get; set; }

		[Parameter]
		public string? Tooltip { get; set; }

		[Parameter]
		public RenderFragment? TooltipTemplate { get; set; }

		[Parameter]
		public TooltipPlacement TooltipPlacement { get; set; } = TooltipPlacement.Right;

		[Parameter]
		public int TooltipDelay { get; set; } = 1;
		
		[Parameter]
		public bool ToolTipVisible { get; set; } = true;
        
		/// <summary>
		/// An empty string by default, so ElLinkButtonLink still gets a non-null data-hotkey value.
		/// </summary>
		[Parameter]
		public string Hotkey { get; set; } = string.Empty;

        [Parameter]
		public string HotkeyModifier { get; set; } = "alt";

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// A tooltip is used only when there is a template or non-whitespace text, and
			// ToolTipVisible is true. For example, Tooltip = "  " with no template gives a plain
			// link.
			if ((TooltipTemplate != null || !StringExtensions.IsNullOrWhiteSpace(Tooltip)) && ToolTipVisible)
			{
				builder.OpenComponent<ElTooltip2>(0);
				builder.AddComponentParameter(1, "ShowDelay", TooltipDelay);
				builder.AddComponentParameter(2, "TooltipPlacement", TooltipPlacement);
				builder.AddComponentParameter(3, "CssClass", CssClassTooltip);
				builder.AddComponentParameter(4, "TooltipTemplate", (RenderFragment)RenderTooltipContent);
				builder.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderLink);
				builder.CloseComponent();
				// Returning here keeps the link from being rendered a second time, since it is
				// already the tooltip's ChildContent.
				return;
			}

			// The region gives RenderLink its own sequence-number space. Its numbers restart at 0
			// and would otherwise clash with the 0–5 used above in the same frame.
			builder.OpenRegion(6);
			RenderLink(builder);
			builder.CloseRegion();
		}

		private void RenderTooltipContent(RenderTreeBuilder builder)
		{
			// A template takes precedence, and the plain Tooltip text is then ignored.
			if (TooltipTemplate != null)
			{
				builder.AddContent(0, TooltipTemplate);
				return;
			}

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "text-center");
			builder.AddContent(3, Tooltip);
			builder.CloseElement();
		}

		private void RenderLink(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElLinkButtonLink>(0);
			builder.AddComponentParameter(1, "Href", NavigationPath);
			// Null Text stays null, so the inner link can fall back to ChildContent. Otherwise the
			// text goes through LimitLength with 70.
			builder.AddComponentParameter(2, "Text", Text == null ? null : Text.LimitLength(70));
			builder.AddComponentParameter(3, "Color", Color);
			builder.AddComponentParameter(4, "Size", Size);
			builder.AddComponentParameter(5, "Enabled", Enabled);
			builder.AddComponentParameter(6, "CssClass", CssClass);
			builder.AddComponentParameter(7, "CssClassIcon", CssClassIcon);
			builder.AddComponentParameter(8, "ChildContent", ChildContent);
			builder.AddComponentParameter(9, "Icon", Icon);
			builder.AddComponentParameter(10, "IconPlacement", IconPlacement);
			builder.AddComponentParameter(11, "Target", Target);
			builder.AddComponentParameter(12, "Rel", Rel);
			builder.AddComponentParameter(13, "DownloadFileName", DownloadFileName);
			// When the caller bound no handler, this callback has no delegate. ElLinkButtonLink
			// relies on that to skip preventDefault, so ordinary navigation still happens.
			builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
			builder.AddComponentParameter(15, "Hotkey", Hotkey);
			builder.AddComponentParameter(16, "HotkeyModifier", HotkeyModifier);
			builder.CloseComponent();
		}
    }
}
