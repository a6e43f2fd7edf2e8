/*
 * Diagnostic component that shows a badge with the number of times its key has passed
 * ShouldRender. It reads and updates the shared static counters in RenderStats. Because
 * ShouldRender increments before the tree is rebuilt, the number shown includes the current
 * re-render. While IsDisabled is set, which is the default, nothing is counted or drawn.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Disgnostics;

public class RenderCounter : ComponentBase
{
	[Parameter, EditorRequired] public required string Key { get; set; } = default!;
	[Parameter] public bool IsDisabled { get; set; } = true;
	[Parameter] public bool Hidden { get; set; }
	[Parameter] public object? Data1 { get; set; }
	[Parameter] public object? Data2 { get; set; }
	[Parameter] public object? Data3 { get; set; }
	[Parameter] public object? Data4 { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Hidden only suppresses the markup: with Hidden true and IsDisabled false, ShouldRender
		// still increments the count.
		if (Hidden || IsDisabled) return;

		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "render-counter");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "render-counter__badge");
		builder.AddAttribute(4, "title", Key);
		builder.OpenElement(5, "span");
		builder.AddAttribute(6, "class", "render-counter__count");
		builder.AddContent(7, RenderStats.GetCount(Key));
		builder.CloseElement();
		builder.AddMarkupContent(8, "\n\t\t\t");
		builder.AddContent(9, Key);
		builder.CloseElement();
		builder.CloseElement();
	}

	protected override bool ShouldRender()
	{
		if (IsDisabled) return false;
		RenderStats.Increment(Key);
		return true;
	}
}
