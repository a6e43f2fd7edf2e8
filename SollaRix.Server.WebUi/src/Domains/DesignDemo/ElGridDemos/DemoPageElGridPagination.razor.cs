/*
 * Renders a heading and one ElGrid over 1001 generated records, with settings that set the initial
 * page index to zero. BuildRenderTree hands the grid a key selector, an in-memory data provider
 * and two templates. The grid later calls the row template for each item it shows and the head
 * template for the header, and each template writes three matching columns. GenerateData supplies
 * the rows, and ExampleTableItem is their shape.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

public class DemoPageElGridPagination : ComponentBase
{
	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<h3>Paged EL-Grid</h3>\n\n");
		builder.OpenComponent<ElGrid<ExampleTableItem>>(1);
		// Keys come from Name alone, with null as the second argument, so rows are told apart only
		// by their Name text.
		builder.AddComponentParameter(2, "ItemKeySelector",
			new Func<ExampleTableItem, Guid>(item => DeterministicGuid.ToDeterministicGuid(item.Name, null)));
		// GenerateData runs on every render, so each render passes a new provider over a freshly
		// built list. The predicate keeps items whose Name contains the search term, ignoring
		// case.
		builder.AddComponentParameter(3, "DataProvider",
			(IElGridDataProvider<ExampleTableItem>)new InMemoryElGridDataProvider<ExampleTableItem>(
				GenerateData(),
				(i, searchTerm) => i.Name.Contains(searchTerm, StringComparison.OrdinalIgnoreCase)));
		builder.AddComponentParameter(4, "Settings", new ElGridSettings { InitialPageIndex = 0 });

		// Sequence numbers continue from the outer builder (6 to 16) and stay fixed for each
		// source position, as Blazor's diffing relies on. The three cells must line up with the
		// three header cells below.
		RenderFragment<ExampleTableItem> rowTemplate = i => rowBuilder =>
		{
			rowBuilder.OpenComponent<ElGridCell>(6);
			rowBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(cell => cell.AddContent(8, i.Name)));
			rowBuilder.CloseComponent();
			rowBuilder.AddMarkupContent(9, "\n\t\t");
			rowBuilder.OpenComponent<ElGridCell>(10);
			rowBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(cell => cell.AddContent(12, i.Build)));
			rowBuilder.CloseComponent();
			rowBuilder.AddMarkupContent(13, "\n\t\t");
			rowBuilder.OpenComponent<ElGridCell>(14);
			rowBuilder.AddAttribute(15, "ChildContent", (RenderFragment)(cell => cell.AddContent(16, i.Date)));
			rowBuilder.CloseComponent();
		};
		builder.AddAttribute(5, "TableRowTemplate", rowTemplate);

		RenderFragment headTemplate = headBuilder =>
		{
			headBuilder.AddMarkupContent(18, "<th>\n\t\t\tTest\n\t\t</th>\n\t\t");
			headBuilder.AddMarkupContent(19, "<th>\n\t\t\tBuild\n\t\t</th>\n\t\t");
			headBuilder.AddMarkupContent(20, "<th>\n\t\t\tDate\n\t\t</th>");
		};
		builder.AddAttribute(17, "TableHeadTemplate", headTemplate);
		builder.CloseComponent();
	}

	#endregion

	#region Private methods

	private List<ExampleTableItem> GenerateData()
	{
		// Range(1, 1001) yields 1 through 1001, so i = 5 gives Name "Test5", Build 5 and a Date
		// five days after now.
		return Enumerable.Range(1, 1001)
						 .Select(i => new ExampleTableItem($"Test{i}", i, DateTimeOffset.Now.AddDays(i)))
						 .ToList();
	}

	#endregion

	#region Records

	public record ExampleTableItem(string Name, int Build, DateTimeOffset Date);

	#endregion
}
