/*
 * Shows an ElGrid with multi-select over three fixed records, gives each cell a ResponsiveLabel,
 * and lists the current selection below the grid. The constructor fills the item list once and
 * starts the selection empty. BuildRenderTree passes the selection down as SelectedItems and
 * receives changes through SelectedItemsChanged, which replaces the array. Because the callback is
 * created with this component as its receiver, invoking it re-renders the page, and the loop at
 * the end then lists each selected record.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

public class DemoPageElGridResponsive : ComponentBase
{
	#region Private fields

	private readonly List<ExampleTableItem> _items;
	/// <summary>
	/// Not readonly because the SelectedItemsChanged callback replaces the whole array rather than
	/// changing its contents.
	/// </summary>
	private ExampleTableItem[] _selectedItems;

	#endregion

	#region Constructor

	public DemoPageElGridResponsive()
	{
		// Built once per component instance, so the same list and timestamps stay the same across
		// renders. The dates are now, one day later and one month later.
		_items =
		[
			new ExampleTableItem("Test1", 1, DateTimeOffset.Now),
			new ExampleTableItem("Test2", 2, DateTimeOffset.Now.AddDays(1)),
			new ExampleTableItem("Test3", 3, DateTimeOffset.Now.AddMonths(1))
		];

		_selectedItems = [];
	}

	#endregion

	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h3>Responsive EL-Grid</h3>\n");
		builder.OpenElement(1, "div");
		builder.AddAttribute(2, "class", "d-flex flex-column");
		builder.OpenComponent<ElGrid<ExampleTableItem>>(3);
		builder.AddComponentParameter(4, "ItemKeySelector",
			new Func<ExampleTableItem, Guid>(item => DeterministicGuid.ToDeterministicGuid(item.Name, null)));
		builder.AddComponentParameter(5, "Settings", new ElGridSettings { EnableMultiSelect = true });
		builder.AddComponentParameter(6, "DataProvider",
			(IElGridDataProvider<ExampleTableItem>)new InMemoryElGridDataProvider<ExampleTableItem>(
				_items,
				(i, searchTerm) => i.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)));
		builder.AddComponentParameter(7, "SelectedItems", _selectedItems);
		// Two-way binding done by hand: the grid reports a new array, the lambda stores it, and
		// the next render sends it back as SelectedItems.
		builder.AddComponentParameter(8, "SelectedItemsChanged",
			EventCallback.Factory.Create<ExampleTableItem[]>(this, value => _selectedItems = value));

		RenderFragment<ExampleTableItem> rowTemplate = i => rowBuilder =>
		{
			rowBuilder.OpenComponent<ElGridCell>(10);
			rowBuilder.AddComponentParameter(11, "ResponsiveLabel", "Name");
			rowBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(cell => cell.AddContent(13, i.Name)));
			rowBuilder.CloseComponent();
			rowBuilder.AddMarkupContent(14, "\n\t\t");
			rowBuilder.OpenComponent<ElGridCell>(15);
			rowBuilder.AddComponentParameter(16, "ResponsiveLabel", "Build");
			// The Build cell holds the number plus a fixed long-text span, which gives that column
			// wide content.
			rowBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(cell =>
			{
				cell.OpenElement(18, "span");
				cell.AddContent(19, i.Build);
				cell.CloseElement();
				cell.AddMarkupContent(20, "\n\t\t\t");
				cell.AddMarkupContent(21, "<span>\n\t\t\t\tLOOOOOOOOOOOOOONG_TEXT\n\t\t\t</span>");
			}));
			rowBuilder.CloseComponent();
			rowBuilder.AddMarkupContent(22, "\n\t\t");
			rowBuilder.OpenComponent<ElGridCell>(23);
			rowBuilder.AddComponentParameter(24, "ResponsiveLabel", "Date");
			rowBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(cell => cell.AddContent(26, i.Date)));
			rowBuilder.CloseComponent();
		};
		builder.AddAttribute(9, "TableRowTemplate", rowTemplate);

		RenderFragment headTemplate = headBuilder =>
		{
			headBuilder.AddMarkupContent(28, "<th>\n\t\t\tTest\n\t\t</th>\n\t\t");
			headBuilder.AddMarkupContent(29, "<th>\n\t\t\tBuild\n\t\t</th>\n\t\t");
			headBuilder.AddMarkupContent(30, "<th>\n\t\t\tDate\n\t\t</th>");
		};
		builder.AddAttribute(27, "TableHeadTemplate", headTemplate);
		builder.CloseComponent();
		builder.CloseElement();

		builder.AddMarkupContent(31, "\n\n");
		builder.OpenElement(32, "div");
		builder.AddMarkupContent(33, "\n\tSelected Items:\n");
		// With an empty selection only the label is rendered. Each record is written through its
		// ToString, which for a record lists Name, Build and Date. Sequence numbers 34 and 35
		// repeat on every pass of the loop, as Blazor expects for loop bodies.
		foreach (var selectedItem in _selectedItems)
		{
			builder.OpenElement(34, "div");
			builder.AddContent(35, selectedItem);
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	#endregion

	#region Records

	public record ExampleTableItem(string Name, int Build, DateTimeOffset Date);

	#endregion
}
