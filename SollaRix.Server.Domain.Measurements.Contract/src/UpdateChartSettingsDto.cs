/*
 * Carries a whole chart's settings for an update: its identity, its position, its zero-line and
 * aspect flags, an optional initial filter and data-point limit, and its series and axes.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract;

public class UpdateChartSettingsDto
{
    /// <summary>
    /// An Id that is not supplied stays Guid.Empty.
    /// </summary>
    public Guid Id { get; set; }
    public int Position { get; set; }
    public bool AspectRatioOneToOne { get; set; }
    public bool ShowXZero { get; set; }
    public bool ShowYZero { get; set; }
    public ChartSettingsFilterDto? InitialFilter { get; set; }
    /// <summary>
    /// Series, YAxes and XAxes start as empty arrays instead of null, so an absent list reads as
    /// empty.
    /// </summary>
    public UpdateChartSeriesDto[] Series { get; set; } = Array.Empty<UpdateChartSeriesDto>();
    public IDataPointLimitationDto? DataPointLimitation { get; set; }
    public ChartAxisDto[] YAxes { get; set; } = Array.Empty<ChartAxisDto>();
    public ChartAxisDto[] XAxes { get; set; } = Array.Empty<ChartAxisDto>();
}
