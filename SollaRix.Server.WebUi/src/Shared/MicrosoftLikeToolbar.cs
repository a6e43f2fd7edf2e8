/*
 * A page toolbar component: a wrapping flex row with an optional Back button first and the page's
 * own buttons from ChildContent after it; CssToolbar adds classes to the row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace SollaRix.Server.WebUi.Shared;

/// <summary>The toolbar at the top of a page: an optional back button, then the page's buttons.</summary>
public class MicrosoftLikeToolbar : ComponentBase
{
	[Inject] private Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; } = null!;

	[Parameter] public string? CssToolbar { get; set; }
	[Parameter] public bool ShowBackButton { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", $"toolbar d-flex flex-wrap gap-1 align-items-center {CssToolbar}");
		if (ShowBackButton)
		{
			builder.OpenElement(2, "button");
			builder.AddAttribute(3, "type", "button");
			builder.AddAttribute(4, "class", "btn btn-link");
			// Back calls the browser's history.back through JS interop, so it returns to whatever
			// page came before rather than to a fixed route.
			builder.AddAttribute(5, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, () => JsRuntime.InvokeVoidAsync("history.back").AsTask()));
			builder.AddContent(6, "Back");
			builder.CloseElement();
		}
		builder.AddContent(7, ChildContent);
		builder.CloseElement();
	}
}
