// Stand-in for Havit.Blazor: a <select> over Data; an empty first option when Nullable.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxSelect<TValue, TItem> : HxInputBase<TValue>
{
	[Parameter] public IEnumerable<TItem> Data { get; set; }
	[Parameter] public Func<TItem, string> TextSelector { get; set; }
	[Parameter] public Func<TItem, TValue> ValueSelector { get; set; }

	/// <summary>Offers an empty choice (null); by default when TValue can be null.</summary>
	[Parameter] public bool? Nullable { get; set; }
	[Parameter] public string NullText { get; set; }

	/// <summary>Text of the empty choice when NullText is not set.</summary>
	[Parameter] public string Placeholder { get; set; }

	/// <summary>Shown while Data is null.</summary>
	[Parameter] public string NullDataText { get; set; }

	/// <summary>Orders the items by their text (the default).</summary>
	[Parameter] public bool AutoSort { get; set; } = true;

	private List<TItem> _items = new();

	private string TextOf(TItem item) => TextSelector != null ? TextSelector(item) : item?.ToString();

	private TValue ValueOf(TItem item) => ValueSelector != null ? ValueSelector(item) : (TValue)(object)item;

	protected override void OnParametersSet()
	{
		IEnumerable<TItem> items = Data ?? Enumerable.Empty<TItem>();
		_items = (AutoSort ? items.OrderBy(TextOf, StringComparer.CurrentCulture) : items).ToList();
	}

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		int selected = _items.FindIndex(item => EqualityComparer<TValue>.Default.Equals(ValueOf(item), Value));
		builder.OpenElement(0, "select");
		builder.AddMultipleAttributes(1, AdditionalAttributes);
		builder.AddAttribute(2, "class", InputCss("form-select"));
		builder.AddAttribute(3, "disabled", Enabled == false || Data == null);
		builder.AddAttribute(4, "value", selected < 0 ? "" : selected.ToString());
		builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
		if (Data == null)
		{
			builder.OpenElement(6, "option");
			builder.AddAttribute(7, "value", "");
			builder.AddContent(8, NullDataText);
			builder.CloseElement();
		}
		else if (Nullable ?? default(TValue) == null)
		{
			builder.OpenElement(9, "option");
			builder.AddAttribute(10, "value", "");
			builder.AddContent(11, NullText ?? Placeholder);
			builder.CloseElement();
		}
		for (int i = 0; i < _items.Count; i++)
		{
			builder.OpenElement(12, "option");
			builder.AddAttribute(13, "value", i.ToString());
			builder.AddContent(14, TextOf(_items[i]));
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	private Task OnChangeAsync(ChangeEventArgs args)
		=> SetValueAsync(int.TryParse(args.Value as string, out int index) && index < _items.Count ? ValueOf(_items[index]) : default);
}
