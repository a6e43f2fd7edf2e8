/*
 * Lists every data view reachable from the given cell groups as a column of link buttons.
 * OnParametersSet flattens groups into cells, executions and data views, then caches the
 * deduplicated, sorted array in a field. BuildRenderTree reads only that cached array, so the list
 * changes only when parameters are set again.
 */
using System.Linq;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Experiments.Controls.DataView;

public class DataviewsOverview
	: ComponentBase
{
	[Parameter]
	public required ExperimentCellGroupDto[] CellGroups { get; set; }

	[Parameter]
	public string? CssClass { get; set; }

	/// <summary>
	/// Starts empty so a render before OnParametersSet yields an empty container.
	/// </summary>
	private ExperimentDataViewDto[] _dataViews = [];

	protected override void OnParametersSet()
	{
		// DistinctBy keeps the first view seen for each Id, so a view shared by two executions
		// shows once; ties on CreatedOn fall back to Name.
		_dataViews = CellGroups
			.SelectMany(item => item.Cells)
			.SelectMany(item => item.Executions)
			.SelectMany(item => item.DataViews)
			.DistinctBy(item => item.Id)
			.OrderBy(item => item.CreatedOn)
			.ThenBy(item => item.Name)
			.ToArray();
	}

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		#region <div>

		__builder.OpenElement(0, "div");
		// A null CssClass concatenates as empty, leaving only the base class plus a trailing
		// space.
		__builder.AddAttribute(1, "class", "dataviews-overview__container " + CssClass);

		foreach (var item in _dataViews)
		{
			// Sequence numbers 2 to 7 repeat on each pass, one wrapper div per data view.
			__builder.OpenElement(2, "div");
			__builder.OpenComponent<ElLinkButton>(3);
			__builder.AddComponentParameter(4, "NavigationPath", ElNavigationTargets.GetMultiCellDataViewNavigationPath(item.Id));
			__builder.AddComponentParameter(5, "Icon", FontAwesomeIcon.ChartLine);
			__builder.AddComponentParameter(6, "Text", item.Name);
			__builder.AddComponentParameter(7, "Color", ThemeColor.Link);
			__builder.CloseComponent();
			__builder.CloseElement();
		}

		__builder.CloseElement();

		#endregion
	}
}
