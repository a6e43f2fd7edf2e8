using System.Collections.Concurrent;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;

namespace SollaRix.Server.WebUi.Domains.DataViews.Helpers;

/// <summary>
/// The visible range of each chart axis as the charts last drew it, so templates and duplicates
/// can keep the zoom the user sees.
/// </summary>
public interface IChartZoomService
{
    void SetZoom(Guid dataViewId, Guid chartId, bool isXAxis, ChartAxisVisibleRangeDto range);

    Task<ChartAxisVisibleRangeDto?> GetZoomAsync(DataViewDto dataView, ChartSettingsDto chart, ChartAxisDto axis, bool isXAxis);
}

public class ChartZoomService : IChartZoomService
{
    private readonly ConcurrentDictionary<(Guid DataViewId, Guid ChartId, bool IsXAxis), ChartAxisVisibleRangeDto> _ranges = new();

    public void SetZoom(Guid dataViewId, Guid chartId, bool isXAxis, ChartAxisVisibleRangeDto range)
    {
        _ranges[(dataViewId, chartId, isXAxis)] = range;
    }

    /// <summary>
    /// A chart not drawn yet falls back to the axis' initial range (null when it has none).
    /// </summary>
    public Task<ChartAxisVisibleRangeDto?> GetZoomAsync(DataViewDto dataView, ChartSettingsDto chart, ChartAxisDto axis, bool isXAxis)
    {
        return Task.FromResult(_ranges.TryGetValue((dataView.Id, chart.Id, isXAxis), out var range) ? range : axis.InitialVisibleRange);
    }
}
