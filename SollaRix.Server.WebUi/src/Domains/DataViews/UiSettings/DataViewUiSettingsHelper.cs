/*
 * Reconciles stored UI settings with the current data view, dropping charts and series the view no
 * longer has and seeding new ones from the view's initial values. A changed template timestamp
 * resets the global filter and all chart entries first. The fills that follow then rebuild them,
 * so this reset must run before them. After charts are added and removed, each chart's local
 * filter and series visibility map are brought in line with the view.
 */
using SollaRix.Server.Domain.Measurements.Contract.DataViews;

namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class DataViewUiSettingsHelper
{
    public static void ModifySettingsWithCurrentDataView(DataViewDto dataView, BaseDataViewUiSettings uiSettings)
    {
        // template changed
        if (dataView.TemplateAppliedOn != uiSettings.TemplateAppliedOn)
        {
            // Because everything is cleared here, the fills below re-seed the global filter,
            // charts and local filters from the new template's initial values.
            uiSettings.ChartsArea.GlobalFilter = null;
            uiSettings.ChartsArea.Charts.Clear();
            uiSettings.TemplateAppliedOn = dataView.TemplateAppliedOn;
        }

        // global filter
        if (uiSettings.ChartsArea.GlobalFilter == null)
        {
            uiSettings.ChartsArea.GlobalFilter = dataView.InitialGlobalFilter;
        }

        // add charts
        foreach (var chartDto in dataView.Charts)
        {
            if (!uiSettings.ChartsArea.Charts.ContainsKey(chartDto.Id))
            {
                // A null IsInitiallyCollapsed counts as expanded (false).
                uiSettings.ChartsArea.Charts[chartDto.Id] = new()
                {
                    ChartId = chartDto.Id,
                    IsCollapsed = chartDto.IsInitiallyCollapsed.GetValueOrDefault()
                };
            }
        }

        // remove charts
        {
            // ToList takes a snapshot of the keys first, because removing entries while
            // enumerating Keys would throw.
            foreach (var chartId in uiSettings.ChartsArea.Charts.Keys.Where(chartId => dataView.Charts.All(c => c.Id != chartId)).ToList())
            {
                uiSettings.ChartsArea.Charts.Remove(chartId);
            }
        }

        foreach (var chartDto in dataView.Charts)
        {
            // local filter
            if (uiSettings.ChartsArea.Charts.TryGetValue(chartDto.Id, out var chartUiSettings)
                && chartUiSettings.LocalFilter == null)
            {
                // Only a null local filter is filled, so a filter the user has set survives; the
                // initial filter may itself be null.
                chartUiSettings.LocalFilter = chartDto.InitialFilter;
            }

            // add / remove series visibility entries by series name
            if (uiSettings.ChartsArea.Charts.TryGetValue(chartDto.Id, out chartUiSettings))
            {
                // Series with a null ResolvedYName get no entry, and duplicate names share one
                // entry. For example, if two series are both named "Voltage" and the first has
                // InitiallyVisible false, the entry starts as false.
                var currentSeriesNames = chartDto.Series
                    .Where(s => s.ResolvedYName != null)
                    .Select(s => s.ResolvedYName!)
                    .Distinct()
                    .ToList();

                foreach (var seriesName in currentSeriesNames)
                {
                    if (!chartUiSettings.SeriesVisibility.ContainsKey(seriesName))
                    {
                        var series = chartDto.Series.First(s => s.ResolvedYName == seriesName);
                        // A null InitiallyVisible means the series starts visible.
                        chartUiSettings.SeriesVisibility[seriesName] = series.InitiallyVisible ?? true;
                    }
                }

                foreach (var staleName in chartUiSettings.SeriesVisibility.Keys.Where(seriesName => !currentSeriesNames.Contains(seriesName)).ToList())
                {
                    chartUiSettings.SeriesVisibility.Remove(staleName);
                }
            }
        }
    }
}
