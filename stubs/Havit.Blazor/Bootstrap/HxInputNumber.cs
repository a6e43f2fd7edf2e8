// Stand-in for Havit.Blazor: a number input; text that is no number of TValue leaves Value as it was.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxInputNumber<TValue> : HxInputBase<TValue>
{
	[Parameter] public string Placeholder { get; set; }

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "input");
		builder.AddMultipleAttributes(1, AdditionalAttributes);
		builder.AddAttribute(2, "type", "number");
		builder.AddAttribute(3, "step", "any");
		builder.AddAttribute(4, "class", InputCss("form-control"));
		builder.AddAttribute(5, "placeholder", Placeholder);
		builder.AddAttribute(6, "disabled", Enabled == false);
		builder.AddAttribute(7, "value", BindConverter.FormatValue(Value, System.Globalization.CultureInfo.InvariantCulture));
		builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
		builder.CloseElement();
	}

	private Task OnChangeAsync(ChangeEventArgs args)
		=> BindConverter.TryConvertTo(args.Value as string, System.Globalization.CultureInfo.InvariantCulture, out TValue value)
			? SetValueAsync(value)
			: Task.CompletedTask;
}
