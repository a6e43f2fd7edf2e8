/*
 * Shows the experiments behind the data view's slots as a tree and lets chart series be shown or
 * hidden by slot ids. Each parameter update replaces the experiment subscription, and each result
 * rebuilds the tree items, adjusts them to the data view and re-renders. Visibility is read from
 * and written to UiSettings per chart id and series ResolvedYName, and writes are reported through
 * UiSettingsChanged. Dispose ends the subscription.
 */
using System.Reactive.Disposables;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;
using SollaRix.Server.WebUi.ErrorHandling;
using SollaRix.Server.WebUi.Shared;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Navigations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public partial class DataSourceViewerTree : IDisposable
{
	/// <summary>
	/// Snapshot data view.
	/// </summary>
	[Parameter]
	public required DataViewDto DataView { get; set; }

	[Parameter]
	[EditorRequired]
	public required DataViewPageChartsAreaUiSettings UiSettings { get; set; }

	[Parameter]
	public EventCallback<DataViewPageChartsAreaUiSettings> UiSettingsChanged { get; set; }

	[Inject]
	private IMappedServerConnection ServerConnection { get; set; } = null!;

	protected override Task OnParametersSetAsync()
	{
		LoadExperiments();
		return Task.CompletedTask;
	}

	private void LoadExperiments()
	{
		// Slots without a script execution give null ids, which are dropped, and repeated ids
		// collapse, so five slots from two experiments give two ids.
		var experimentIds = DataView.Slots.Select(i => i.ScriptExecution?.Experiment.ExperimentId).Where(i => i.HasValue).Select(i => i!.Value)
			.Distinct().ToArray();
		// Ending the previous subscription first stops results of the old query from clearing and
		// refilling the tree.
		_subscription?.Dispose();
		_subscription = ServerConnection.SubscribeToList(new ListSpecificExperimentsQuery { ExperimentIds = experimentIds })
			.SubscribeResult(i =>
			{
				_experimentsForTree.Clear();

				foreach (var exp in i.Items)
				{
					var item = DataSourceTreeHelper.ToTreeItem(exp);
					// Inserting at index 0 puts the items in the reverse of the result order.
					_experimentsForTree.Insert(0, item);
				}

				UpdateTree();

				// The result callback is not a component event, so a re-render must be requested.
				StateHasChanged();
			}, "list specific experiments for data source viewer");
	}

	private void UpdateTree()
	{
		foreach (var experiment in _experimentsForTree)
		{
			DataSourceTreeHelper.UpdateTree(experiment, DataView);
			DataSourceTreeHelper.CalculateSlotIds(experiment, DataView);
			DataSourceTreeHelper.HideAndShowIfSlotExists(experiment);
		}
	}

	public void Dispose()
	{
		_subscription?.Dispose();
	}

	private bool IsSeriesVisible(Guid[] slotIds)
	{
		foreach (var chart in DataView.Charts)
		{
			var matchingSeries = chart.Series.Where(i => slotIds.Any(s => s == i.SourceSlotId));
			foreach (var series in matchingSeries)
			{
				// A series with no stored entry counts as hidden, and a null ResolvedYName is
				// looked up under the empty string.
				if (UiSettings.Charts[chart.Id].SeriesVisibility.GetValueOrDefault(series.ResolvedYName ?? string.Empty))
				{
					return true;
				}
			}
		}

		return false;
	}

	private async Task SetVisible(Guid[] slotIds, bool isHidden)
	{
		var anyChanged = false;
		foreach (var chart in DataView.Charts)
		{
			var matchingSeries = chart.Series.Where(i => slotIds.Any(s => s == i.SourceSlotId));
			foreach (var series in matchingSeries)
			{
				var seriesKey = series.ResolvedYName ?? string.Empty;
				// A missing key reads as false, so hiding a series with no entry writes nothing,
				// while showing it adds a true entry.
				if (UiSettings.Charts[chart.Id].SeriesVisibility.GetValueOrDefault(seriesKey) != !isHidden)
				{
					UiSettings.Charts[chart.Id].SeriesVisibility[seriesKey] = !isHidden;
					anyChanged = true;
				}
			}
		}

		// The callback is only raised when at least one stored value actually changed.
		if (anyChanged)
		{
			await UiSettingsChanged.InvokeAsync(UiSettings);
		}
	}
}
