/*
 * Sets up a multi-select grid demo: the constructor builds three example rows and an empty
 * selection array.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using SollaRix.Server.WebUi.Shared.Controls.Grids;

using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

public partial class DemoPageElGridMultiSelect : ComponentBase
{
	private List<ExampleTableItem> _items;

	private ExampleTableItem[] _selectedItems;

	public DemoPageElGridMultiSelect()
	{

		// Dates are relative to creation time: now, one day later and one month later.
		_items = [new ExampleTableItem("Test1", 1, DateTimeOffset.Now),
				new ExampleTableItem("Test2", 2, DateTimeOffset.Now.AddDays(1)),
				new ExampleTableItem("Test3", 3, DateTimeOffset.Now.AddMonths(1))];
		// Empty rather than null, so no row starts out selected.
		_selectedItems = [];
	}

	public record ExampleTableItem(string Name, int Build, DateTimeOffset Date)
	{
		public override string ToString() => $"{nameof(Name)}: {Name}, {nameof(Build)}: {Build}, {nameof(Date)}: {Date}";
	}
}
