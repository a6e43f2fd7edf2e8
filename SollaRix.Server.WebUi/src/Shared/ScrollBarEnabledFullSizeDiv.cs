/*
 * Renders two nested divs. The outer one gets any unmatched attributes plus the classes that
 * position it and let it scroll. The inner one carries CssClassContent and holds ChildContent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared;

/// <summary>A block that fills the space left to it and scrolls its content.</summary>
public class ScrollBarEnabledFullSizeDiv : ComponentBase
{
	[Parameter] public string? CssClass { get; set; }
	[Parameter] public string? CssClassContent { get; set; }
	[Parameter] public RenderFragment? ChildContent { get; set; }
	[Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddMultipleAttributes(1, Attributes);
		// This is added after the captured attributes, so a "class" passed through Attributes is
		// replaced by this one. A null CssClass leaves only a trailing space.
		builder.AddAttribute(2, "class", $"position-relative overflow-auto {CssClass}");
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", CssClassContent);
		builder.AddContent(5, ChildContent);
		builder.CloseElement();
		builder.CloseElement();
	}
}
