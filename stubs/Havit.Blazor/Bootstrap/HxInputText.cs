// Stand-in for Havit.Blazor: a text input (<input> or, in HxInputTextArea, <textarea>) bound on change or on input.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputText : HxInputBase<string>
{
	[Parameter] public string Placeholder { get; set; }
	[Parameter] public BindEvent BindEvent { get; set; } = BindEvent.OnChange;
	[Parameter] public InputMode InputMode { get; set; }

	private ElementReference _element;

	protected virtual string ElementName => "input";

	public ValueTask FocusAsync() => _element.FocusAsync();

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, ElementName);
		builder.AddMultipleAttributes(1, AdditionalAttributes);
		builder.AddAttribute(2, "class", InputCss("form-control"));
		builder.AddAttribute(3, "placeholder", Placeholder);
		builder.AddAttribute(4, "disabled", Enabled == false);
		builder.AddAttribute(5, "value", Value);
		builder.AddAttribute(6, BindEvent == BindEvent.OnInput ? "oninput" : "onchange", EventCallback.Factory.CreateBinder(this, SetValueAsync, Value));
		builder.AddAttribute(7, "inputmode", InputMode.ToString().ToLowerInvariant());
		builder.AddElementReferenceCapture(8, element => _element = element);
		builder.CloseElement();
	}
}

public class HxInputTextArea : HxInputText
{
	protected override string ElementName => "textarea";
}
