/*
 * Copies UI state from a request DTO onto a loaded DataView before it becomes a template: the
 * global filter, and, for each chart whose Id has a matching entry, its collapse state, filter,
 * axis ranges and series visibility.
 */
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Charts.Models;

namespace SollaRix.Server.Domain.Measurements.Templates;

public static class ChartUiSettingsHelper
{
	public static void ApplyUiSettings(DataView dataView, DataViewUiSettingsDto uiSettingsDto)
	{
		// This is assigned even when the DTO has no global filter, so a null there clears the
		// view's existing initial global filter.
		dataView.InitialGlobalFilter = uiSettingsDto.InitialGlobalFilter?.ToModel();
		foreach (ChartSettings chartSettings in dataView.Charts)
		{
			ApplyUiSettingsToChart(uiSettingsDto.Charts, chartSettings);
		}
	}

	public static void ApplyUiSettingsToChart(ChartUiSettings[] chartSettings, ChartSettings chart)
	{
		// Charts with no matching ChartId entry are left exactly as loaded.
		ChartUiSettings? chartSetting = chartSettings.FirstOrDefault((ChartUiSettings i) => i.ChartId == chart.Id);
		if (chartSetting == null)
		{
			return;
		}
		chart.IsInitiallyCollapsed = chartSetting.InitiallyCollapsed;
		chart.InitialFilter = chartSetting.Filter.ToModel();
		// Only the first X and Y axis receive a visible range, and First throws if a chart has no
		// axes.
		chart.XAxes.First().InitialVisibleRange = chartSetting.XAxis.ToModel();
		chart.YAxes.First().InitialVisibleRange = chartSetting.YAxis.ToModel();
		// Series are matched by position, up to the shorter array: with 3 chart series and 2
		// settings, only the first two change.
		for (int i = 0; i < chart.Series.Length && i < chartSetting.Series.Length; i++)
		{
			chart.Series[i].InitiallyVisible = chartSetting.Series[i].IsVisible;
		}
	}
}
