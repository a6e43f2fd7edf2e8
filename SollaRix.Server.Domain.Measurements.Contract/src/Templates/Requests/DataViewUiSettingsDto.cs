using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

/// <summary>
/// The view state of a data view's charts as the client last showed it (collapsed charts, zoom,
/// filters, visible series); saved with a template and applied to data views.
/// </summary>
public record DataViewUiSettingsDto
{
    public ChartUiSettings[] Charts { get; set; } = [];

    public ChartSettingsFilterDto? InitialGlobalFilter { get; set; }
}

public record ChartUiSettings
{
    public Guid ChartId { get; set; }

    public bool InitiallyCollapsed { get; set; }

    public ChartAxisVisibleRangeDto? XAxis { get; set; }

    public ChartAxisVisibleRangeDto? YAxis { get; set; }

    public ChartSettingsFilterDto? Filter { get; set; }

    /// <summary>
    /// In the order of the chart's series.
    /// </summary>
    public ChartSeriesUiSettings[] Series { get; set; } = [];
}
