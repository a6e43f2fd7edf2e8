/*
 * Renders a hint as the Header string in an h4 heading, followed by an HxCard whose body shows the
 * Text string.
 */
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Documentation;

public class Hint : ComponentBase
{
	[Parameter]
	public string Header { get; set; }
	[Parameter]
	public string Text { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "h4");
		builder.AddContent(1, Header);
		builder.CloseElement();
		builder.AddMarkupContent(2, "\n\n");

		builder.OpenComponent<HxCard>(3);
		builder.AddAttribute(4, "BodyTemplate", (RenderFragment)(body =>
		{
			body.OpenElement(5, "div");
			body.AddAttribute(6, "class", "m-0");
			// AddContent encodes Text, so any markup in it shows up as literal text.
			body.AddContent(7, Text);
			body.CloseElement();
		}));
		builder.CloseComponent();
	}
}
