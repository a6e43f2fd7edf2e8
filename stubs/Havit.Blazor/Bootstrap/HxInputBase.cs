// Stand-in for Havit.Blazor: what the form inputs share: label, input group, enabled state, two-way binding of Value
// and, inside an EditForm, the field's change notice and validation messages.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public abstract class HxInputBase<TValue> : ComponentBase
{
	[Parameter] public TValue Value { get; set; }
	[Parameter] public EventCallback<TValue> ValueChanged { get; set; }
	[Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
	[Parameter] public string Label { get; set; }
	[Parameter] public RenderFragment LabelTemplate { get; set; }
	[Parameter] public string CssClass { get; set; }
	[Parameter] public string InputCssClass { get; set; }
	[Parameter] public bool? Enabled { get; set; }
	[Parameter] public InputSize? InputSize { get; set; }
	[Parameter] public string InputGroupStartText { get; set; }
	[Parameter] public RenderFragment InputGroupStartTemplate { get; set; }
	[Parameter] public string InputGroupEndText { get; set; }
	[Parameter] public RenderFragment InputGroupEndTemplate { get; set; }
	[Parameter] public ValidationMessageMode? ValidationMessageMode { get; set; }
	[Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

	[CascadingParameter] protected EditContext EditContext { get; set; }

	private FieldIdentifier? Field => EditContext != null && ValueExpression != null ? FieldIdentifier.Create(ValueExpression) : null;

	/// <summary>Renders the input element itself, inside the label and input group.</summary>
	protected abstract void BuildInput(RenderTreeBuilder builder);

	protected async Task SetValueAsync(TValue value)
	{
		Value = value;
		await ValueChanged.InvokeAsync(value);
		if (Field is { } field)
		{
			EditContext.NotifyFieldChanged(field);
		}
	}

	/// <summary>The class of the input element: <paramref name="baseClass"/>, its size and InputCssClass.</summary>
	protected string InputCss(string baseClass) => BootstrapCss.Combine(baseClass, InputSize.Name() is { } size ? baseClass + "-" + size : null, InputCssClass);

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", CssClass);
		if (Label != null || LabelTemplate != null)
		{
			builder.OpenElement(2, "label");
			builder.AddAttribute(3, "class", "form-label");
			builder.AddContent(4, Label);
			builder.AddContent(5, LabelTemplate);
			builder.CloseElement();
		}
		bool inputGroup = InputGroupStartText != null || InputGroupStartTemplate != null || InputGroupEndText != null || InputGroupEndTemplate != null;
		builder.OpenRegion(5);
		if (inputGroup)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", BootstrapCss.Combine("input-group", InputSize.Name() is { } size ? "input-group-" + size : null));
			AddGroupText(builder, 2, InputGroupStartText);
			builder.AddContent(3, InputGroupStartTemplate);
		}
		builder.AddContent(4, (RenderFragment)BuildInput);
		if (inputGroup)
		{
			AddGroupText(builder, 5, InputGroupEndText);
			builder.AddContent(6, InputGroupEndTemplate);
			builder.CloseElement();
		}
		builder.CloseRegion();
		if (Field is { } field && ValidationMessageMode != Bootstrap.ValidationMessageMode.None)
		{
			foreach (string message in EditContext.GetValidationMessages(field))
			{
				builder.OpenElement(6, "div");
				builder.AddAttribute(7, "class", "invalid-feedback d-block");
				builder.AddContent(8, message);
				builder.CloseElement();
			}
		}
		builder.CloseElement();
	}

	private static void AddGroupText(RenderTreeBuilder builder, int sequence, string text)
	{
		builder.OpenRegion(sequence);
		if (text != null)
		{
			builder.OpenElement(0, "span");
			builder.AddAttribute(1, "class", "input-group-text");
			builder.AddContent(2, text);
			builder.CloseElement();
		}
		builder.CloseRegion();
	}
}
