// Stand-in for Havit.Blazor: a dropdown of check boxes over Data; Value holds the checked values in Data's order.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Havit.Blazor.Components.Web.Bootstrap;

public class HxMultiSelect<TValue, TItem> : HxInputBase<List<TValue>>
{
	[Parameter] public IEnumerable<TItem> Data { get; set; }
	[Parameter] public Func<TItem, string> TextSelector { get; set; }
	[Parameter] public Func<TItem, TValue> ValueSelector { get; set; }

	/// <summary>Shown while nothing is checked.</summary>
	[Parameter] public string EmptyText { get; set; }

	/// <summary>Orders the items by their text.</summary>
	[Parameter] public bool AutoSort { get; set; }

	/// <summary>Shows a text box in the open menu that narrows the items to those containing its text.</summary>
	[Parameter] public bool AllowFiltering { get; set; }

	private bool _open;
	private string _filter = "";

	private string TextOf(TItem item) => TextSelector != null ? TextSelector(item) : item?.ToString();

	private TValue ValueOf(TItem item) => ValueSelector != null ? ValueSelector(item) : (TValue)(object)item;

	private bool IsChecked(TItem item) => Value?.Contains(ValueOf(item)) == true;

	protected override void BuildInput(RenderTreeBuilder builder)
	{
		var items = (AutoSort ? Data?.OrderBy(TextOf, StringComparer.CurrentCulture) : Data)?.ToList() ?? new List<TItem>();
		var checkedTexts = items.Where(IsChecked).Select(TextOf).ToList();
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "dropdown");
		builder.OpenElement(2, "button");
		builder.AddAttribute(3, "type", "button");
		builder.AddAttribute(4, "class", InputCss("form-select") + " text-start");
		builder.AddAttribute(5, "disabled", Enabled == false);
		builder.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => _open = !_open));
		builder.AddContent(7, checkedTexts.Count == 0 ? EmptyText : string.Join(", ", checkedTexts));
		builder.CloseElement();
		if (_open && Enabled != false)
		{
			// A click beside the open menu lands on this transparent layer and closes it.
			builder.OpenElement(19, "div");
			builder.AddAttribute(20, "class", "dropdown-backdrop");
			builder.AddAttribute(21, "onclick", EventCallback.Factory.Create(this, () => _open = false));
			builder.CloseElement();
			builder.OpenElement(8, "ul");
			builder.AddAttribute(9, "class", "dropdown-menu show");
			if (AllowFiltering)
			{
				builder.OpenElement(22, "li");
				builder.OpenElement(23, "input");
				builder.AddAttribute(24, "class", "form-control form-control-sm");
				builder.AddAttribute(25, "value", _filter);
				builder.AddAttribute(26, "oninput", EventCallback.Factory.CreateBinder(this, value => _filter = value ?? "", _filter));
				builder.CloseElement();
				builder.CloseElement();
			}
			foreach (var item in items.Where(item => TextOf(item)?.Contains(_filter, StringComparison.CurrentCultureIgnoreCase) != false))
			{
				builder.OpenElement(10, "li");
				builder.OpenElement(11, "label");
				builder.AddAttribute(12, "class", "dropdown-item");
				builder.OpenElement(13, "input");
				builder.AddAttribute(14, "type", "checkbox");
				builder.AddAttribute(15, "class", "form-check-input me-2");
				builder.AddAttribute(16, "checked", IsChecked(item));
				builder.AddAttribute(17, "onchange", EventCallback.Factory.Create(this, () => ToggleAsync(items, item)));
				builder.CloseElement();
				builder.AddContent(18, TextOf(item));
				builder.CloseElement();
				builder.CloseElement();
			}
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	private Task ToggleAsync(List<TItem> items, TItem toggled)
		=> SetValueAsync(items.Where(item => IsChecked(item) != Equals(item, toggled)).Select(ValueOf).ToList());
}
