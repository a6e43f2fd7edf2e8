/*
 * Holds a chart series' visibility flag, which is false unless set.
 */
namespace SollaRix.Server.Domain.Measurements.Contract.Templates.Requests;

public record ChartSeriesUiSettings
{
    public bool IsVisible { get; set; }
}
