/*
 * A Blazor component for styling data-view slots that, once hidden, sends each resolved slot's
 * line color, line type, marker type and auto-marker flag to the server in one command. Its show
 * and series-change handlers finish without doing anything.
 */
using System.Linq;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions;
using Havit.Blazor.Components.Web;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public partial class DataSourceStyleSelector : ComponentBase
{
	[Inject]
	private IErrorHandledServerConnection ServerConnection { get; set; } = default!;

	/// <summary>
	/// Defaults to the chart color palette converted to hex color codes.
	/// </summary>
	[Parameter]
	public string[] AvailableColors { get; set; } =
		ChartLineColorConstants.ColorPalette.Select(i => i.ToHexColorCode()).ToArray();

	[Parameter]
	public required bool IsGrouped { get; set; }

	[Parameter]
	public required ResolvedDataViewSlotDto[] ResolvedStyles { get; set; }

	[Parameter]
	public required DataViewDto DataView { get; set; }

	private Task OnSeriesChangedAsync()
	{
		return Task.CompletedTask;
	}

	private Task OnShownAsync()
	{
		return Task.CompletedTask;
	}

	private async Task OnHiddenAsync()
	{
		// Styles are sent only when the component is hidden, so edits made while it is open go to
		// the server together in one call.
		await ApplyStyleChangesAsync()
			.ConfigureAwait(false);
	}

	private async Task ApplyStyleChangesAsync()
	{
		// Builds one change per slot, all tagged with the same DataView.Id; an empty
		// ResolvedStyles yields an empty change list.
		var changes = ResolvedStyles
			.Select(s => new SlotStyleChangeDto()
			{
				DataViewId = DataView.Id,
				SlotId = s.SlotId,
				Color = s.Style.LineColor,
				LineType = s.Style.LineType,
				MarkerType = s.Style.MarkerType,
				AutoMarker = s.Style.AutoMarker,
			})
			.ToArray();

		await ServerConnection.ExecuteAsync(new UpdateDataViewSlotStylesCommand
		{
			Changes = changes,
		}, "Update style for data source")
					 .ConfigureAwait(false);
	}
}
