// Stand-in for Havit.Blazor: a Bootstrap check box (HxSwitch: drawn as a switch) bound to a bool.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxCheckbox : HxInputBase<bool>
{
	/// <summary>The text beside the box (Label stands above it).</summary>
	[Parameter] public string Text { get; set; }
	[Parameter] public string TextCssClass { get; set; }

	protected virtual string CheckCss => "form-check";

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		// Here the box sits inside a label element, with the text in a span. Havit's HxCheckbox
		// instead draws a div holding the input and a label tied to it by id.
		builder.OpenElement(0, "label");
		builder.AddAttribute(1, "class", CheckCss);
		builder.OpenElement(2, "input");
		builder.AddMultipleAttributes(3, AdditionalAttributes);
		builder.AddAttribute(4, "type", "checkbox");
		builder.AddAttribute(5, "class", BootstrapCss.Combine("form-check-input", InputCssClass));
		builder.AddAttribute(6, "disabled", Enabled == false);
		builder.AddAttribute(7, "checked", Value);
		builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder<bool>(this, SetValueAsync, Value));
		builder.CloseElement();
		builder.OpenElement(9, "span");
		builder.AddAttribute(10, "class", BootstrapCss.Combine("form-check-label", TextCssClass));
		builder.AddContent(11, Text);
		builder.CloseElement();
		builder.CloseElement();
	}
}

public class HxSwitch : HxCheckbox
{
	protected override string CheckCss => "form-check form-switch";
}
