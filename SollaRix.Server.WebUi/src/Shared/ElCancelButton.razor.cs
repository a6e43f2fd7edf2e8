/*
 * Renders an ElButton with the fixed label Cancel, the Light theme colour, an Xmark icon and a
 * "Press Esc to cancel" tooltip, so callers supply only the click handler and the enabled state.
 */
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.TooltipsAndOthers;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Shared;

public class ElCancelButton : ComponentBase
{
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<ElButton>(0);
		__builder.AddComponentParameter(1, "Text", "Cancel");
		__builder.AddComponentParameter(2, "Color", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(ThemeColor.Light));
		// Tooltip is never blank here and ToolTipVisible keeps its default of true, so ElButton
		// always takes its tooltip-string branch and wraps this button in an inline-block div.
		__builder.AddComponentParameter(3, "Tooltip", "Press Esc to cancel");
		__builder.AddComponentParameter(4, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(EventCallback.Factory.Create(this, OnClick)));
		__builder.AddComponentParameter(5, "Enabled", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Enabled));
		__builder.AddComponentParameter(6, "Icon", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(FontAwesomeIcon.Xmark));
		__builder.CloseComponent();
	}

	[Parameter]
	public EventCallback<MouseEventArgs> OnClick { get; set; }

	[Parameter]
	public bool Enabled { get; set; } = true;
}
