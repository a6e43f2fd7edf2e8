// Stand-in for Havit.Blazor: one radio button per item of Data.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxRadioButtonList<TValue, TItem> : HxInputBase<TValue>
{
	[Parameter] public IEnumerable<TItem> Data { get; set; }
	[Parameter] public Func<TItem, string> ItemTextSelector { get; set; }
	[Parameter] public Func<TItem, TValue> ItemValueSelector { get; set; }
	[Parameter] public Func<TItem, IComparable> ItemSortKeySelector { get; set; }
	[Parameter] public bool Inline { get; set; }

	private readonly string _name = "radio-" + Guid.NewGuid().ToString("N");

	private TValue ValueOf(TItem item) => ItemValueSelector != null ? ItemValueSelector(item) : (TValue)(object)item;

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		IEnumerable<TItem> items = Data ?? Enumerable.Empty<TItem>();
		if (ItemSortKeySelector != null)
		{
			items = items.OrderBy(ItemSortKeySelector);
		}
		foreach (var item in items)
		{
			TValue value = ValueOf(item);
			builder.OpenElement(0, "label");
			builder.AddAttribute(1, "class", Inline ? "form-check form-check-inline" : "form-check");
			builder.OpenElement(2, "input");
			builder.AddAttribute(3, "type", "radio");
			builder.AddAttribute(4, "class", "form-check-input");
			builder.AddAttribute(5, "name", _name);
			builder.AddAttribute(6, "disabled", Enabled == false);
			builder.AddAttribute(7, "checked", EqualityComparer<TValue>.Default.Equals(value, Value));
			builder.AddAttribute(8, "onchange", EventCallback.Factory.Create(this, () => SetValueAsync(value)));
			builder.CloseElement();
			builder.OpenElement(9, "span");
			builder.AddAttribute(10, "class", "form-check-label");
			builder.AddContent(11, ItemTextSelector != null ? ItemTextSelector(item) : item?.ToString());
			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
