/*
 * UI state for a data view page's charts area: an optional global filter, per-chart settings keyed
 * by chart id, and display toggles. Every toggle starts enabled, and the chart size starts at
 * medium.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

public class DataViewPageChartsAreaUiSettings
{
#nullable enable
    public ChartSettingsFilterDto? GlobalFilter { get; set; }
#nullable disable

    public Dictionary<Guid, ChartUiSettings2> Charts { get; set; } = new();

    public ChartSizes ChartSize { get; set; } = ChartSizes.Medium;

    public bool IsAspectRatio21 { get; set; } = true;

    public bool IsSynchronized { get; set; } = true;

    public bool IsShowingTooltips { get; set; } = true;
    public bool IsShowingLegend { get; set; } = true;
    public bool IsAutoscrollEnabled { get; set; } = true;

    public bool IsZoomOnLoad { get; set; } = true;

    /// <summary>
    /// Copies only the chart size and the display toggles into a new instance. The global filter
    /// stays null and the chart dictionary stays empty, so the copy holds no view-specific filters
    /// or charts.
    /// </summary>
    public DataViewPageChartsAreaUiSettings ToDefault()
    {
        return new DataViewPageChartsAreaUiSettings
        {
            ChartSize = ChartSize,
            IsAspectRatio21 = IsAspectRatio21,
            IsAutoscrollEnabled = IsAutoscrollEnabled,
            IsShowingLegend = IsShowingLegend,
            IsShowingTooltips = IsShowingTooltips,
            IsSynchronized = IsSynchronized,
            IsZoomOnLoad = IsZoomOnLoad,
        };
    }
}
