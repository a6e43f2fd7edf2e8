/*
 * Renders a table row around its child content, keyed by ItemKey so Blazor's diffing tracks rows
 * by identity rather than by position when the list reorders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Grids;

public class ElGridColumn : ComponentBase
{
	[Parameter, EditorRequired] public required string Header { get; set; }
	[Parameter, EditorRequired] public required string ItemKey { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "tr");
		builder.SetKey(ItemKey);
		builder.AddContent(1, ChildContent);
		builder.CloseElement();
	}
}
