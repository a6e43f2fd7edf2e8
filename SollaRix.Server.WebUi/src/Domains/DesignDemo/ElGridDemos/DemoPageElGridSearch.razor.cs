/*
 * Shows a searchable ElGrid over ten generated records, with a single Name column. The provider's
 * predicate decides which rows match the search term, and GenerateData builds the rows anew on
 * each render.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

public class DemoPageElGridSearch : ComponentBase
{
	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h3>Search EL-Grid</h3>\n\n");
		builder.OpenComponent<ElGrid<ExampleTableItem>>(1);
		builder.AddComponentParameter(2, "ItemKeySelector",
			new Func<ExampleTableItem, Guid>(item => DeterministicGuid.ToDeterministicGuid(item.Name, null)));
		// Matching is a case-insensitive substring test on Name. A term of "test1" keeps Test1 and
		// Test10, while "5" keeps only Test5.
		builder.AddComponentParameter(3, "DataProvider",
			(IElGridDataProvider<ExampleTableItem>)new InMemoryElGridDataProvider<ExampleTableItem>(
				GenerateData(),
				(i, searchTerm) => i.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)));
		builder.AddComponentParameter(4, "Settings", new ElGridSettings { EnableSearch = true });

		// One cell per row, matching the single header cell below.
		RenderFragment<ExampleTableItem> rowTemplate = i => rowBuilder =>
		{
			rowBuilder.OpenComponent<ElGridCell>(6);
			rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(cell => cell.AddContent(8, i.Name)));
			rowBuilder.CloseComponent();
		};
		builder.AddAttribute(5, "TableRowTemplate", rowTemplate);

		RenderFragment headTemplate = headBuilder =>
		{
			headBuilder.AddMarkupContent(10, "<th>\n\t\t\tTest\n\t\t</th>");
		};
		builder.AddAttribute(9, "TableHeadTemplate", headTemplate);
		builder.CloseComponent();
	}

	#endregion

	#region Private methods

	private static List<ExampleTableItem> GenerateData()
	{
		// Range(1, 10) gives Test1 through Test10, with Build equal to i and Date i days after
		// now. The method is static because it reads no instance state.
		return Enumerable.Range(1, 10)
						 .Select(i => new ExampleTableItem($"Test{i}", i, DateTimeOffset.Now.AddDays(i)))
						 .ToList();
	}

	#endregion

	#region Records

	public record ExampleTableItem(string Name, int Build, DateTimeOffset Date);

	#endregion
}
