/*
 * Renders one table cell that carries ResponsiveLabel in its data-label attribute. Its inner div
 * wraps the child content, giving separate CSS hooks for the cell and for its content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public class ElGridCell : ComponentBase
{
	[Parameter] public RenderFragment? ChildContent { get; set; }
	[Parameter] public string CssClass { get; set; }
	[Parameter] public string ContentCss { get; set; }
	[Parameter] public string ResponsiveLabel { get; set; } = "";

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "td");
		builder.AddAttribute(1, "data-label", ResponsiveLabel);
		builder.AddAttribute(2, "class", CssClass);
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", ContentCss);
		builder.AddContent(5, ChildContent);
		builder.CloseElement();
		builder.CloseElement();
	}
}
