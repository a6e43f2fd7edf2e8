/*
 * Describes a chart series as a Y field and an X field, plus the name of its source file.
 */
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Measurements.Charts.Models;

public interface IChartSeries
{
    IChartSeriesField YField { get; set; }
    IChartSeriesField XField { get; set; }
    string SourceFileName { get; set; }
}
