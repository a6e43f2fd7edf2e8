/*
 * Two card components for the automatic update page: one announces an available server version
 * with an Update button, the other offers a Check Version button. Both only render. The parent
 * decides, through the parameters and callbacks, when the buttons are disabled and what the clicks
 * do.
 */
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Pages;

/// <summary>The automatic update page's box that offers the available server version.</summary>
public class AutomaticUpdatePossible : ComponentBase
{
	[Parameter] public string? AvailableServerVersion { get; set; }
	[Parameter] public bool ButtonDisabled { get; set; }
	[Parameter] public EventCallback OnClickAutomaticUpdate { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card m-3 p-3");
		builder.AddContent(2, "Version ");
		builder.OpenComponent<ElBadge>(3);
		builder.AddComponentParameter(4, "Color", (ThemeColor?)ThemeColor.Success);
		// The version text is the badge's content, so a null version leaves the badge empty.
		builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, AvailableServerVersion)));
		builder.CloseComponent();
		builder.AddContent(6, " is available.");
		builder.OpenComponent<ElButton>(7);
		builder.AddComponentParameter(8, "CssClass", "mt-3");
		builder.AddComponentParameter(9, "Text", "Update");
		builder.AddComponentParameter(10, "Icon", FontAwesomeIcon.CircleArrowUp);
		// The button takes Enabled, so the disabled flag is inverted.
		builder.AddComponentParameter(11, "Enabled", !ButtonDisabled);
		// The mouse event is dropped; the click awaits the parent's callback, which takes no
		// arguments.
		builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickAutomaticUpdate.InvokeAsync()));
		builder.CloseComponent();
		builder.CloseElement();
	}
}

/// <summary>The automatic update page's box that asks the server to look for a new version.</summary>
public class AutomaticUpdate : ComponentBase
{
	[Parameter] public bool ButtonDisabled { get; set; }
	[Parameter] public EventCallback OnClickCheckVersion { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "card m-3 p-3");
		builder.AddContent(2, "Look online for a newer server version.");
		builder.OpenComponent<ElButton>(3);
		builder.AddComponentParameter(4, "CssClass", "mt-3");
		builder.AddComponentParameter(5, "Text", "Check Version");
		builder.AddComponentParameter(6, "Icon", FontAwesomeIcon.Rotate);
		builder.AddComponentParameter(7, "Enabled", !ButtonDisabled);
		// Same as the Update button: enabled unless ButtonDisabled, with the click forwarded to
		// OnClickCheckVersion.
		builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickCheckVersion.InvokeAsync()));
		builder.CloseComponent();
		builder.CloseElement();
	}
}
