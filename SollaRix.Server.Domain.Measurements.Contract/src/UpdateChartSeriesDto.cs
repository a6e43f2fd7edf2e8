/*
 * Carries one series of a chart-settings update: the X and Y field bindings, the label fields and
 * an optional name, visibility, source and style.
 */
using SollaRix.Server.Domain.Common.Contract.Charts;

namespace SollaRix.Server.Domain.Measurements.Contract;

public class UpdateChartSeriesDto
{
    /// <summary>
    /// null! only silences nullability warnings, so the caller or deserializer must set both fields
    /// before they are read.
    /// </summary>
    public IChartSeriesFieldDto YField { get; set; } = null!;
    public IChartSeriesFieldDto XField { get; set; } = null!;
    public ChartSeriesLabelDto[] LabelFields { get; set; } = Array.Empty<ChartSeriesLabelDto>();
    public string? Name { get; set; }
    public bool? InitiallyVisible { get; set; }
    public string? SourceFileName { get; set; }
    public Guid? SourceSlotId { get; set; }
    public ChartSeriesStyleDto? Style { get; set; }
}
