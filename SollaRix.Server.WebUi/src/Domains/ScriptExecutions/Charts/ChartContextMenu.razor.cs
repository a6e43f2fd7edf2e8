/*
 * Renders a per-chart dropdown menu next to a delete confirmation dialog, and turns each menu
 * choice into a parent callback, a server command, a dialog or a JavaScript clipboard call.
 * BuildRenderTree emits the menu and the dialog. BuildMenuItems fills the menu through AddMenuItem
 * and AddDivider, and the handlers it wires up read the Chart and DataView parameters. Deleting
 * relies on the dialog reference that is captured while rendering. The move items are enabled from
 * the chart's rank in DataView.Charts ordered by Position.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.DataViews.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using static SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.DuplicateChartWithFieldDialog;
using SollaRix.Server.WebUi.Domains.DataViews.Helpers;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts.Extensions;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared.Dialogs;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

public class ChartContextMenu : ComponentBase
{
	/// <summary>
	/// Set by the reference capture in BuildRenderTree, so it only holds a value after the first
	/// render; OnDeleteAsync uses it to ask for confirmation.
	/// </summary>
	private ElDeleteDialog<ChartSettingsDto> _deleteDialog = default!;

	[Inject]
	private IDialogService DialogService { get; set; } = default!;

	[Inject]
	private IJSRuntime JsRuntime { get; set; } = default!;

	[Inject]
	private IChartZoomService ChartZoomService { get; set; } = default!;

	/// <summary>
	/// Used by the move handlers, while duplicate and delete go through ServerConnection, which has
	/// the same service type.
	/// </summary>
	[Inject]
	private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

	[Inject]
	private IErrorService ErrorService { get; set; } = default!;

	[CascadingParameter]
	public required DataViewPageChartsAreaUiSettings UiSettings { get; set; }

	[Parameter, EditorRequired]
	public required ChartSettingsDto Chart { get; set; }

	[Parameter, EditorRequired]
	public required DataViewDto DataView { get; set; }

	/// <summary>
	/// Only the Normal state adds the Minimize and Minimize Others items.
	/// </summary>
	[Parameter]
	public ChartDisplayState ChartDisplayState { get; set; }

	[Parameter]
	public EventCallback OnMinimized { get; set; }

	[Parameter]
	public EventCallback OnMinimizeOthers { get; set; }

	[Parameter]
	public EventCallback<Guid> OnEdit { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<HxContextMenu>(0);
		builder.AddComponentParameter(1, "Icon", FontAwesomeIcon.EllipsisVertical);
		builder.AddComponentParameter(2, "CssClass", "btn btn-light btn-sm chart--context-menu__container");
		builder.AddComponentParameter(3, "DropdownCssClass", "hide-context-menu-background");
		// Passed as a delegate, so the items are built whenever the menu renders its content, and
		// the enabled flags and minimize items reflect the parameters at that moment.
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildMenuItems);
		builder.CloseComponent();

		builder.OpenComponent<ElDeleteDialog<ChartSettingsDto>>(5);
		builder.AddComponentParameter(6, "ItemTypeName", "Chart");
		// The dialog labels the chart with the title built against the current DataView.
		builder.AddComponentParameter(7, "ItemNameSelector", new Func<ChartSettingsDto, string>(dto => dto.CreateChartTitle(DataView)));
		builder.AddComponentReferenceCapture(8, component => _deleteDialog = (ElDeleteDialog<ChartSettingsDto>)component);
		builder.CloseComponent();
	}

	private void BuildMenuItems(RenderTreeBuilder builder)
	{
		AddMenuItem(builder, 0, FontAwesomeIcon.Camera, "Screenshot to Clipboard", OnCaptureScreenshotAsync);

		AddDivider(builder, 1);

		// CanMoveUp and CanMoveDown are evaluated on every render, so the items follow the current
		// ordering of DataView.Charts.
		AddMenuItem(builder, 2, FontAwesomeIcon.ArrowUp, "Move Up",
			async () => await OnMoveChartUpAsync().ConfigureAwait(false), enabled: CanMoveUp());
		AddMenuItem(builder, 3, FontAwesomeIcon.ArrowDown, "Move Down",
			async () => await OnMoveChartDownAsync().ConfigureAwait(false), enabled: CanMoveDown());

		AddDivider(builder, 4);

		AddMenuItem(builder, 5, FontAwesomeIcon.Gear, "Edit",
			async () => await OnEditAsync().ConfigureAwait(false));
		AddMenuItem(builder, 6, FontAwesomeIcon.Copy, "Duplicate",
			async () => await OnDuplicateAsync().ConfigureAwait(false));
		AddMenuItem(builder, 7, FontAwesomeIcon.Copy, "Duplicate with Field...",
			async () => await OnDuplicateWithFieldAsync().ConfigureAwait(false));
		AddMenuItem(builder, 8, FontAwesomeIcon.TrashCan, "Delete",
			async () => await OnDeleteAsync().ConfigureAwait(false), iconCssClass: "text-danger");

		AddDivider(builder, 9);

		// Minimized or otherwise non-normal charts get no minimize entries.
		if (ChartDisplayState == ChartDisplayState.Normal)
		{
			AddMenuItem(builder, 10, FontAwesomeIcon.Minimize, "Minimize",
				async () => await OnMinimized.InvokeAsync().ConfigureAwait(false));
			AddMenuItem(builder, 11, FontAwesomeIcon.Minimize, "Minimize Others",
				async () => await OnMinimizeOthers.InvokeAsync().ConfigureAwait(false));
		}
	}

	private static void AddDivider(RenderTreeBuilder builder, int sequence)
	{
		builder.OpenComponent<HxDropdownDivider>(sequence);
		builder.CloseComponent();
	}

	private void AddMenuItem(
		RenderTreeBuilder builder,
		int sequence,
		IconBase icon,
		string text,
		Func<Task> onClick,
		bool? enabled = null,
		string? iconCssClass = null)
	{
		// The region gives each item its own sequence scope, so every call can reuse the inner
		// sequence numbers 0 to 5 without clashing with the other items.
		builder.OpenRegion(sequence);
		builder.OpenComponent<HxContextMenuItem>(0);
		builder.AddComponentParameter(1, "Icon", icon);
		// Optional parameters are only added when supplied, which leaves the menu item's own
		// defaults in place otherwise.
		if (iconCssClass is not null)
		{
			builder.AddComponentParameter(2, "IconCssClass", iconCssClass);
		}
		if (enabled is not null)
		{
			builder.AddComponentParameter(3, "Enabled", enabled);
		}
		// Creating the callback with this as receiver makes Blazor re-render this component after
		// the click handler finishes.
		builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create(this, onClick));
		builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	private async ValueTask OnEditAsync()
		=> await OnEdit.InvokeAsync(Chart.Id).ConfigureAwait(false);

	private async ValueTask OnDuplicateAsync()
	{
		// Capture all current chart configurations to avoid losing any unsaved changes
		var currentSettings = await UiSettingsHelper
			.GetCurrentChartSettingsAsync(ChartZoomService, UiSettings, DataView)
			.ConfigureAwait(false);

		// Only the entries for this chart are sent, because the command carries this chart's id
		// alone.
		await ServerConnection
			.ExecuteAsync(new DataViewChartDuplicateCommand
			{
				DataViewId = DataView.Id,
				ChartIds = new[] { Chart.Id },
				Charts = [.. currentSettings.Charts.Where(i => i.ChartId == Chart.Id)]
			}, "Duplicate chart")
			.ConfigureAwait(false);
	}

	private async ValueTask OnDuplicateWithFieldAsync()
	{
		var request = new DuplicateChartWithFieldRequest()
		{
			DataView = DataView,
			Chart = Chart
		};

		// The request hands the dialog both the data view and the chart to duplicate.
		await DialogService
			.ShowDialogAsync<bool>(request)
			.ConfigureAwait(false);
	}

	/// <summary>
	/// Callback for deleting chart.
	/// </summary>
	private async ValueTask OnDeleteAsync()
	{
		var result = await _deleteDialog
			.ShowAsync(Chart)
			.ConfigureAwait(false);
		// A cancelled or failed confirmation returns before any server command is sent.
		if (!result.Successful)
		{
			return;
		}

		await ServerConnection
			.ExecuteAsync(new DataViewChartsDeleteCommand
			{
				DataViewId = DataView.Id,
				ChartIds = new[] { Chart.Id }
			}, "Delete chart")
			.ConfigureAwait(false);
	}

	/// <summary>
	/// The chart's index in Position order decides the result; with positions 3, 1 and 2, the chart
	/// at Position 1 sorts to index 0, so Move Up is disabled.
	/// </summary>
	private bool? CanMoveUp() =>
		DataView.Charts.OrderBy(i => i.Position).FindIndexOf(c => c.Id == Chart.Id) == 0 ? false : true;

	/// <summary>
	/// With three charts, the chart at sorted index 2 equals Length - 1, so Move Down is disabled;
	/// the other charts stay enabled.
	/// </summary>
	private bool? CanMoveDown() =>
		DataView.Charts.OrderBy(i => i.Position).FindIndexOf(c => c.Id == Chart.Id) == DataView.Charts.Length - 1 ? false : true;

	/// <summary>
	/// Same command as OnMoveChartDownAsync, differing only in DirectionUp and the operation label.
	/// </summary>
	private async Task OnMoveChartUpAsync() =>
		await ErrorHandledServerConnection.ExecuteAsync(new MoveChartCommand
		{
			DataViewId = DataView.Id,
			ChartSettingsId = Chart.Id,
			DirectionUp = true
		}, "Move chart up").ConfigureAwait(false);

	private async Task OnMoveChartDownAsync() =>
		await ErrorHandledServerConnection.ExecuteAsync(new MoveChartCommand
		{
			DataViewId = DataView.Id,
			ChartSettingsId = Chart.Id,
			DirectionUp = false
		}, "Move chart down").ConfigureAwait(false);

	private async Task OnCaptureScreenshotAsync()
	{
		// The selector targets the element with id chart-{Id}, so the rendered chart must carry
		// that id; the JavaScript function reports the outcome as a bool.
		var success = await JsRuntime.InvokeAsync<bool>("copyElementScreenshotToClipboard", $"#chart-{Chart.Id}").ConfigureAwait(false);
		if (success)
		{
			// Both outcomes are reported to the user through ErrorService, not thrown.
			ErrorService.LogSuccess("Copied image to clipboard");
		}
		else
		{
			ErrorService.LogError("Failed taking a screenshot");
		}
	}
}
