using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Shared.Controls.Lists;

/// <summary>Label/value rows of a details box, laid out as the controller details are.</summary>
public class FieldList : ComponentBase
{
	[Parameter] public RenderFragment? ChildContent { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "controller-details__container");
		builder.AddContent(2, ChildContent);
		builder.CloseElement();
	}
}

/// <summary>One row of a FieldList: the label and either the value's text or the ValueTemplate.</summary>
public class FieldListItem : ComponentBase
{
	[Parameter] public string? Label { get; set; }
	[Parameter] public object? Value { get; set; }
	[Parameter] public RenderFragment? ValueTemplate { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "controller-details__container-content");
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "controller-details__name text-muted");
		builder.AddContent(4, Label + ":");
		builder.CloseElement();
		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "controller-details__value");
		if (ValueTemplate is null)
			builder.AddContent(7, Value?.ToString());
		else
			builder.AddContent(8, ValueTemplate);
		builder.CloseElement();
		builder.CloseElement();
	}
}
