/*
 * Renders a name-value pair as two nested divs: the name followed by a colon and two non-breaking
 * spaces, then the value from ValueTemplate when given, otherwise from Value.
 */
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Shared;

public class ElLabel : ComponentBase
{
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		// Example: CssClass "mb-2" gives "ellabel__row mb-2". With DisplayFlex the row class is
		// dropped, giving " mb-2", and an inline display: flex style is set instead.
		__builder.AddAttribute(1, "class", (DisplayFlex ? "" : "ellabel__row") + " " + CssClass);
		__builder.AddAttribute(2, "style", DisplayFlex ? "display: flex" : "");
		__builder.OpenElement(3, "div");
		__builder.AddAttribute(4, "class", "ellabel__label");
		__builder.AddContent(5, Name);
		// The non-breaking spaces keep the gap after the colon from collapsing or wrapping.
		__builder.AddContent(6, ":\u00A0\u00A0");
		__builder.CloseElement();
		__builder.AddMarkupContent(7, "\n\t");
		__builder.OpenElement(8, "div");
		__builder.AddAttribute(9, "class", "ellabel__value");
		// ValueTemplate wins over Value when both are set.
		if (ValueTemplate != null)
		{
			__builder.AddContent(10, ValueTemplate);
		}
		else
		{
			__builder.AddContent(11, Value);
		}
		__builder.CloseElement();
		__builder.CloseElement();
	}

	[Parameter]
	public object Value { get; set; }

	[Parameter]
	public RenderFragment ValueTemplate { get; set; }

	[Parameter]
	public bool DisplayFlex { get; set; }

	[Parameter]
	public string CssClass { get; set; } = string.Empty;

	[Parameter]
	public string Name { get; set; } = string.Empty;
}
