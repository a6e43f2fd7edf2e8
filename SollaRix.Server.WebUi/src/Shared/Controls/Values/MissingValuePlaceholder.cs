using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Values;

/// <summary>Muted text standing where a value is not set yet.</summary>
public class MissingValuePlaceholder : ComponentBase
{
	[Parameter] public string? Text { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "span");
		builder.AddAttribute(1, "class", "text-muted fst-italic");
		builder.AddContent(2, Text);
		builder.CloseElement();
	}
}
