/*
 * Renders a chart's header bar as a Blazor component: a filter button whose icon reflects the
 * active filter, the chart title, format switchers for the first Y and first X axis, a context
 * menu, and a filter dialog. Format changes from either switcher go through SetUnitAsync, which
 * sends a SetChartUnitFormatCommand over the injected server connection. The filter button opens
 * the dialog captured by reference during rendering. When the dialog succeeds, the edited filters
 * are written back into the view model and OnFilterChanged is raised. Edit, minimize and
 * minimize-others actions are passed to the parent through its callbacks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Extensions;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Units;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

public class ChartToolbar : ComponentBase
{
	
	/// <summary>
	/// Set by the component reference capture at the end of BuildRenderTree, so it is only assigned
	/// once the toolbar has rendered; OnOpenFilterAsync dereferences it without a check.
	/// </summary>
	private EditChartFilterDialog? _filterDialog;

	/// <summary>
	/// The integer given with each builder call is a sequence number that Blazor uses to diff
	/// successive render trees, so each must stay fixed for its position in the markup.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenElement(0, "div");
		__builder.AddAttribute(1, "class", "chart--toolbar chart--toolbar__container hide-border-in-screenshot-mode");
		// Double-clicking anywhere on the toolbar raises OnEdit with the chart's id, the same
		// callback the context menu's edit action reaches.
		__builder.AddAttribute<MouseEventArgs>(2, "ondblclick", 
		EventCallback.Factory.Create<MouseEventArgs>(this, () =>
		{
			OnEdit.InvokeAsync(ViewModel.Chart.Id).ConfigureAwait(continueOnCapturedContext: false);
		}));
		__builder.OpenElement(3, "div");
		FontAwesomeIcon filterIcon;
		ThemeColor filterColor = ThemeColor.Secondary;
		// The global filter wins: if the area's global filter is enabled and holds at least one
		// filter, the Filters icon shows even when a local filter is also active. An enabled
		// filter with an empty list counts as no filter. Only when neither case applies does the
		// button become FilterSlash in Light; otherwise it stays Secondary.
		if ((ViewModel.AreaUiSettings.GlobalFilter?.IsEnabled ?? false) && ViewModel.AreaUiSettings.GlobalFilter.Filters.Any())
		{
			filterIcon = FontAwesomeIcon.Filters;
		}
		else if ((ViewModel.UiSettings.LocalFilter?.IsEnabled ?? false) && ViewModel.UiSettings.LocalFilter.Filters.Any())
		{
			filterIcon = FontAwesomeIcon.Filter;
		}
		else
		{
			filterIcon = FontAwesomeIcon.FilterSlash;
			filterColor = ThemeColor.Light;
		}

		__builder.OpenComponent<ElButton>(4);
		__builder.AddComponentParameter(5, "Icon", filterIcon);
		__builder.AddComponentParameter(6, "CssClass", "hide-in-screenshot-mode");
		__builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenFilterAsync));
		__builder.AddComponentParameter(8, "Size", ButtonSize.Small);
		__builder.AddComponentParameter(9, "Color", filterColor);
		// The tooltip content gets the whole view model rather than just the filters.
		__builder.AddAttribute(10, "TooltipTemplate", (RenderFragment)delegate (RenderTreeBuilder __builder2)
		{
			__builder2.OpenComponent<ElChartFilterTooltipContent>(11);
			__builder2.AddComponentParameter(12, "ViewModel", ViewModel);
			__builder2.CloseComponent();
		});
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.AddMarkupContent(13, "\n\t");
		__builder.OpenElement(14, "div");
		__builder.AddAttribute(15, "class", "d-flex justify-content-center flex-grow-1 flex-shrink-1 flex-basis-0");
		__builder.OpenElement(16, "div");
		__builder.AddAttribute(17, "class", "d-flex justify-content-center flex-nowrap user-select-none");
		__builder.OpenElement(18, "div");
		__builder.AddAttribute(19, "class", "text-shorten flex-shrink-1 text-truncate chart--toolbar__title-part text-semibold-deak");
		__builder.AddContent(20, ViewModel.Chart.CreateChartTitle(ViewModel.DataView));
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(21, "\n\t");
		__builder.OpenElement(22, "div");
		__builder.AddAttribute(23, "class", "d-flex gap-1 flex-nowrap text-nowrap ps-3 hide-in-screenshot-mode");
		__builder.AddMarkupContent(24, "\n\t\t[Y] =\n\t\t");
		__builder.OpenComponent<UnitSwitcher>(25);
		__builder.AddComponentParameter(26, "CssClass", "chart--toolbar__unit-switcher");
		// First() throws when YAxes is empty, so the chart needs at least one Y axis, and likewise
		// one X axis below. Only the first axis of each kind is shown and can be edited here.
		__builder.AddComponentParameter(27, "DataType", ViewModel.Chart.YAxes.First().DataType);
		__builder.AddComponentParameter(28, "Unit", ViewModel.Chart.YAxes.First().Unit);
		__builder.AddComponentParameter(29, "Format", ViewModel.Chart.YAxes.First().Format);
		__builder.AddComponentParameter(30, "FormatChanged", EventCallback.Factory.Create<string>(this, OnYFormatChangedAsync));
		__builder.CloseComponent();
		__builder.AddMarkupContent(31, "\n\t\t[X] =\n\t\t");
		__builder.OpenComponent<UnitSwitcher>(32);
		__builder.AddComponentParameter(33, "CssClass", "chart--toolbar__unit-switcher flex-shrink-0");
		__builder.AddComponentParameter(34, "DataType", ViewModel.Chart.XAxes.First().DataType);
		__builder.AddComponentParameter(35, "Unit", ViewModel.Chart.XAxes.First().Unit);
		__builder.AddComponentParameter(36, "Format", ViewModel.Chart.XAxes.First().Format);
		__builder.AddComponentParameter(37, "FormatChanged", EventCallback.Factory.Create<string>(this, OnXFormatChangedAsync));
		__builder.CloseComponent();
		__builder.AddMarkupContent(38, "\n\n\t\t");
		__builder.OpenComponent<ChartContextMenu>(39);
		__builder.AddComponentParameter(40, "Chart", ViewModel.Chart);
		__builder.AddComponentParameter(41, "DataView", ViewModel.DataView);
		// Edit requests from the context menu go straight to the parent's OnEdit with the Guid
		// they carry.
		__builder.AddComponentParameter(42, "OnEdit", EventCallback.Factory.Create<Guid>(this, OnEdit));
		__builder.AddComponentParameter(43, "ChartDisplayState", ChartDisplayState);
		// These lambdas await the parent's callbacks, so the context menu's minimize actions
		// complete only after the parent has handled them.
		__builder.AddComponentParameter(44, "OnMinimized", EventCallback.Factory.Create(this, (Func<Task>)(async () =>
		{
			await OnMinimized.InvokeAsync().ConfigureAwait(continueOnCapturedContext: false);
		})));
		__builder.AddComponentParameter(45, "OnMinimizeOthers", EventCallback.Factory.Create(this, (Func<Task>)(async () =>
		{
			await OnMinimizeOthers.InvokeAsync().ConfigureAwait(continueOnCapturedContext: false);
		})));
		__builder.CloseComponent();
		__builder.CloseElement();
		__builder.CloseElement();
		__builder.AddMarkupContent(46, "\n\n\n");
		__builder.OpenComponent<EditChartFilterDialog>(47);
		// Runs after the dialog component is created and stores the instance for OnOpenFilterAsync
		// to call ShowAsync on.
		__builder.AddComponentReferenceCapture(48, (__value) => {
			_filterDialog = (SollaRix.Server.WebUi.Domains.DataViews.Filters.EditChartFilterDialog)__value;
		});
		__builder.CloseComponent();
	}

	[Parameter, EditorRequired]
	public required ElChartViewModel ViewModel { get; set; }

	[Parameter, EditorRequired]
	public required bool IsSynchronized { get; set; }

	[Parameter]
	public ChartDisplayState ChartDisplayState { get; set; }
	
	[Parameter]
	public EventCallback OnMinimized { get; set; }
	
	[Parameter]
	public EventCallback OnMinimizeOthers { get; set; }
	
	[Parameter]
	public EventCallback OnFilterChanged { get; set; }

	[Parameter]
	public EventCallback<Guid> OnEdit { get; set; }

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = null!;

	private async Task SetUnitAsync(bool isXAxis, string dataType, string unit, string format)
	{
		// When IsSynchronized is true, ChartId is sent as null and the command names only the data
		// view; otherwise it targets this chart by its id.
		await ServerConnection.ExecuteAsync(new SetChartUnitFormatCommand
		{
			DataViewId = ViewModel.DataView.Id,
			ChartId = IsSynchronized ? null : ViewModel.Chart.Id,
			IsXAxis = isXAxis,
			DataType = dataType,
			Unit = unit,
			Format = format,
		}, "Set axis unit format").ConfigureAwait(false);
	}

	private async Task OnYFormatChangedAsync(string format)
	{
		// Only the format comes from the switcher. Data type and unit are re-read from the first Y
		// axis, and a null format is sent as an empty string.
		await SetUnitAsync(isXAxis: false, ViewModel.Chart.YAxes.First().DataType, ViewModel.Chart.YAxes.First().Unit, format ?? "")
			.ConfigureAwait(false);
	}
	
	private async Task OnXFormatChangedAsync(string format)
	{
		await SetUnitAsync(isXAxis: true, ViewModel.Chart.XAxes.First().DataType, ViewModel.Chart.XAxes.First().Unit, format ?? "")
			.ConfigureAwait(false);
	}

	private async Task OnOpenFilterAsync()
	{
		// The dialog receives the data view type and the current local and global filters. If
		// result.Successful is false, the view model is left untouched and no event is raised.
		var result = await _filterDialog!.ShowAsync(ViewModel.DataView.Type, ViewModel.UiSettings.LocalFilter, ViewModel.AreaUiSettings.GlobalFilter).ConfigureAwait(false);
		if (result.Successful)
		{
			// Both filters are stored before OnFilterChanged is raised, so the parent already sees
			// the new settings when it handles the event.
			ViewModel.AreaUiSettings.GlobalFilter = result.Value.GlobalFilter;
			ViewModel.UiSettings.LocalFilter = result.Value.LocalFilter;
			await OnFilterChanged.InvokeAsync().ConfigureAwait(false);
		}
	}
}
