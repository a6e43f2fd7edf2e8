/*
 * Builds the chart UI settings for a data view by merging saved page UI state with defaults. The
 * global filter is converted once. Each chart then gets its collapse state, axis zooms from the
 * zoom service, its local filter and series visibility. Fixed fallbacks fill in wherever saved
 * state or zoom is missing, including when ui is null.
 */
using System.Runtime.CompilerServices;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.Filters;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

namespace SollaRix.Server.WebUi.Domains.DataViews.Helpers
{
    public static class UiSettingsHelper
    {
        public static async Task<DataViewUiSettingsDto> GetCurrentChartSettingsAsync(
            IChartZoomService zoomService,
            DataViewPageChartsAreaUiSettings ui,
            DataViewDto dataView)
        {
            var resultSettings = new DataViewUiSettingsDto()
            {
                Charts = Array.Empty<ChartUiSettings>(),
            };

            if (ui?.GlobalFilter != null)
            {
                resultSettings.InitialGlobalFilter = ui.GlobalFilter.ForServer();
            }

            foreach (var chart in dataView.Charts)
            {
                var chartSettings = ui?.Charts.GetValueOrDefault(chart.Id);
                var localFilter = chartSettings?.LocalFilter;
                var initiallyCollapsed = chartSettings?.IsCollapsed ?? false;

                // First() throws if a chart has no X or Y axis.
                var xAxisZoom = await zoomService.GetZoomAsync(dataView, chart, chart.XAxes.First(), isXAxis: true).ConfigureAwait(false);
                var yAxisZoom = await zoomService.GetZoomAsync(dataView, chart, chart.YAxes.First(), isXAxis: false).ConfigureAwait(false);

                var newChartSettings = new ChartUiSettings
                {
                    ChartId = chart.Id,
                    InitiallyCollapsed = initiallyCollapsed,
                    
                    XAxis = xAxisZoom ?? new() { From = "0", To = "1" },
                    YAxis = yAxisZoom ?? new() { From = "0", To = "1" },

                    Filter = localFilter?.ForServer() ?? new(IsEnabled: true, []),

                    Series = []
                };

                // Series entries carry no id and line up with chart.Series by position; a series
                // missing from the map, with a null name looked up as the empty string, stays
                // visible.
                var seriesVisibility = chartSettings?.SeriesVisibility ?? new Dictionary<string, bool> { };
                foreach (var serie in chart.Series)
                {
                    newChartSettings.Series = [.. newChartSettings.Series, new ChartSeriesUiSettings
                    {
                        IsVisible = seriesVisibility.TryGetValueOrDefault(serie.ResolvedYName ?? string.Empty, true),
                    }];
                }

                // Charts keep the order of dataView.Charts.
                resultSettings.Charts = [.. resultSettings.Charts, newChartSettings];
            }
            return resultSettings;
        }
    }
}
