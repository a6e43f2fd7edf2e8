/*
 * Edits the chart list of one data view. `LoadAsync` fetches the `DataViewDto` through
 * `GenericApi` and navigates to "404" when none comes back. `BuildRenderTree` shows only the title
 * until the data view is loaded. After that it renders an `HxGrid` fed by `GetGridDataAsync` from
 * the in-memory `_dataView.Charts`, plus a status section per resolved slot. Loading runs in both
 * `OnInitializedAsync` and `OnParametersSetAsync`, and each load is followed by a grid refresh
 * when the grid exists. Deleting a chart changes the local array, refreshes the grid and then
 * calls `SaveAsync`.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.Sidebars.Status;
using SollaRix.Server.WebUi.Shared;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.OtherNotYesUsedStuff;

[Route("/data-view/edit/{DataViewId:guid}/charts")]
public partial class EditDataViewsChartsPage : ComponentBase
{
	#region Services

	[Inject]
	private NavigationManager NavigationManager { get; set; } = null!;

	[Inject]
	private GenericApi Api { get; set; } = null!;

	[Parameter]
	public Guid DataViewId { get; set; }

	#endregion

	#region Background task properties

	/// <summary>
	/// This is null until `LoadAsync` returns a data view, and it is set back to null whenever
	/// parameters are set.
	/// </summary>
	private DataViewDto? _dataView;

	#endregion

	#region Grid

	/// <summary>
	/// The grid is captured during rendering, so it stays null until the first render after the
	/// data view has loaded.
	/// </summary>
	private HxGrid<ChartSettingsDto>? _chartsDataGrid;
	private ChartSettingsDto? _selectedCharts;

	#endregion
	#region Rendering

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<ElPageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Charts")));
		builder.CloseComponent();

		// Until the data view arrives, only the page title is rendered, so no grid reference is
		// captured yet.
		if (_dataView == null)
		{
			return;
		}

		builder.OpenComponent<HxButtonToolbar>(3);
		builder.AddComponentParameter(4, "CssClass", "microsoft-like-toolbar");
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(toolbarBuilder =>
		{
			toolbarBuilder.OpenComponent<ElBackButton>(6);
			toolbarBuilder.CloseComponent();
		}));
		builder.CloseComponent();

		builder.OpenElement(7, "div");
		builder.AddAttribute(8, "style", "display: flex; flex-direction: column; gap: 20px;");

		builder.OpenElement(9, "div");
		builder.AddMarkupContent(10, "<div><h3>Charts</h3></div>\n\n\t\t\t<div style=\"display: flex; flex-direction: row\"></div>\n\t\t\t");
		builder.OpenComponent<HxGrid<ChartSettingsDto>>(11);
		// The grid calls this provider itself and again on each `RefreshDataAsync`. It always
		// reads the current `_dataView`.
		builder.AddComponentParameter(12, "DataProvider", new GridDataProviderDelegate<ChartSettingsDto>(GetGridDataAsync));
		builder.AddComponentParameter(13, "Responsive", false);
		builder.AddComponentParameter(14, "SelectedDataItem", _selectedCharts);
		// The selection is only stored here and passed back to the grid on the next render.
		builder.AddComponentParameter(15, "SelectedDataItemChanged", EventCallback.Factory.Create<ChartSettingsDto>(this, value => _selectedCharts = value));
		builder.AddAttribute(16, "Columns", (RenderFragment)(columnsBuilder =>
		{
			columnsBuilder.OpenComponent<HxGridColumn<ChartSettingsDto>>(17);
			columnsBuilder.AddComponentParameter(18, "HeaderText", "Name");
			columnsBuilder.AddComponentParameter(19, "ItemTemplate", (RenderFragment<ChartSettingsDto>)(chart => cellBuilder => BuildChartNameCell(cellBuilder, chart)));
			columnsBuilder.CloseComponent();

			columnsBuilder.OpenComponent<HxGridColumn<ChartSettingsDto>>(31);
			columnsBuilder.AddComponentParameter(32, "HeaderText", "Actions");
			columnsBuilder.AddComponentParameter(33, "ItemTemplate", (RenderFragment<ChartSettingsDto>)(chart => cellBuilder => BuildChartActionsCell(cellBuilder, chart)));
			columnsBuilder.CloseComponent();
		}));
		// The capture fills `_chartsDataGrid`, which the lifecycle methods and the delete handler
		// use to trigger `RefreshDataAsync`.
		builder.AddComponentReferenceCapture(39, value => _chartsDataGrid = (HxGrid<ChartSettingsDto>)value);
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(41, "div");
		builder.AddMarkupContent(42, "<div><h3>Playground: Status</h3></div>");
		// Each slot gets a paragraph with its script execution id and a `ScriptExecutionStatus`
		// component, which receives that id as a string.
		foreach (var slot in _dataView.ResolvedSlots)
		{
			builder.OpenElement(43, "p");
			builder.AddContent(44, "Execution: ");
			builder.AddContent(45, slot.ScriptExecution.Id);
			builder.CloseElement();

			builder.OpenComponent<ScriptExecutionStatus>(47);
			builder.AddComponentParameter(48, "ScriptExecutionId", slot.ScriptExecution.Id.ToString());
			builder.CloseComponent();
		}
		builder.CloseElement();

		builder.CloseElement();
	}

	private void BuildChartNameCell(RenderTreeBuilder builder, ChartSettingsDto chart)
	{
		builder.OpenElement(20, "div");
		builder.AddAttribute(21, "style", "display: flex; flex-direction: row; align-items: center; gap: 5px;");
		builder.OpenElement(22, "span");
		builder.OpenComponent<HxNavLink>(23);
		builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChartClick(chart)));
		builder.AddAttribute(25, "ChildContent", (RenderFragment)(linkBuilder =>
		{
			// The link text lists the distinct Y labels, then "vs.", then the distinct X labels.
			// For example, two series both labelled "Temp" on Y contribute "Temp" only once.
			if (chart.Series.Any())
			{
				linkBuilder.AddContent(26, chart.Series.Select(i => i.YField.LabelSuggestion).Distinct().JoinByComma());
				linkBuilder.AddMarkupContent(27, "<span class=\"ms-2 me-2\">vs.</span>");
				linkBuilder.AddContent(28, chart.Series.Select(i => i.XField.LabelSuggestion).Distinct().JoinByComma());
				return;
			}

			// A chart with no series shows a placeholder instead.
			linkBuilder.AddMarkupContent(29, "<span> - empty - </span>");
		}));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}

	private void BuildChartActionsCell(RenderTreeBuilder builder, ChartSettingsDto chart)
	{
		builder.OpenComponent<HxButton>(34);
		builder.AddComponentParameter(35, "Icon", BootstrapIcon.Trash);
		builder.AddComponentParameter(36, "Color", ThemeColor.Danger);
		builder.AddComponentParameter(37, "Size", ButtonSize.Small);
		builder.AddComponentParameter(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleDeleteClickAsync(chart)));
		builder.CloseComponent();
	}

	#endregion
	#region Lifecycle

	/// <summary>
	/// On first render Blazor runs this and then `OnParametersSetAsync`, so `LoadAsync` is called
	/// from both.
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		await LoadAsync(DataViewId);

		// The grid is still null on the first pass because nothing has rendered yet.
		if (_chartsDataGrid != null)
		{
			await _chartsDataGrid.RefreshDataAsync();
		}
	}

	protected override async Task OnParametersSetAsync()
	{
		// Clearing first makes any render during the load show only the title, so a previous data
		// view does not appear under a new `DataViewId`.
		_dataView = null;

		await LoadAsync(DataViewId);

		if (_chartsDataGrid != null)
		{
			await _chartsDataGrid.RefreshDataAsync();
		}
	}

	#endregion
	#region Data loading

	private async Task LoadAsync(Guid id)
	{
		var logFileResult = await Api.SendQueryAsync(new GetDataViewQuery { DataViewId = id });
		_dataView = logFileResult;

		if (_dataView == null)
		{
			// "404" is a relative URI, and with `forceLoad` false it goes through client-side
			// routing.
			NavigationManager.NavigateTo("404", forceLoad: false);
		}
	}

	/// <summary>
	/// The whole array is returned without applying the request's paging or sorting, and
	/// `TotalCount` is its length. Without a data view the result is empty with a count of 0.
	/// </summary>
	private Task<GridDataProviderResult<ChartSettingsDto>> GetGridDataAsync(GridDataProviderRequest<ChartSettingsDto> request)
	{
		var items = _dataView?.Charts ?? [];

		return Task.FromResult(new GridDataProviderResult<ChartSettingsDto>
		{
			Data = items,
			TotalCount = items.Length
		});
	}

	#endregion

	#region Event handlers
	
	private async Task HandleDeleteClickAsync(ChartSettingsDto chart)
	{
		if (_dataView == null)
		{
            throw new NullReferenceException(nameof(_dataView));
        }

        // `Except` removes every element equal to the chart under `ChartSettingsDto` equality. It
        // also yields only distinct elements, so any duplicates left in the array collapse to one.
        _dataView.Charts = _dataView.Charts.Except([chart]).ToArray();

		// Delete clicks come from grid cells, so the grid has been captured by this point. The
		// grid is refreshed from the changed array before `SaveAsync` runs.
		await _chartsDataGrid!.RefreshDataAsync();

		await SaveAsync();
	}

	private void OnChartClick(ChartSettingsDto chart)
	{
	}

	#endregion
}
