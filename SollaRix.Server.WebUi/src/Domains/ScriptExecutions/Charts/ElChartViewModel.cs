using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Domains.DataViews.UiSettings;

namespace SollaRix.Server.WebUi.Domains.ScriptExecutions.Charts;

/// <summary>
/// What one ElChart draws: the chart definition of a data view, the filter in force and the view
/// settings. StaticDataSource hands in the lines of one output file instead of streaming them.
/// </summary>
public class ElChartViewModel
{
    public required ChartSettingsDto Chart { get; set; }

    public required DataViewDto DataView { get; set; }

    public StaticDataSeriesInput? StaticDataSource { get; set; }

    public ChartSettingsFilterDto? MergedFilter { get; set; }

    public DataViewPageChartsAreaUiSettings AreaUiSettings { get; set; } = new();

    public ChartUiSettings2 UiSettings { get; set; } = new();
}

/// <summary>
/// The lines of one output file of a script execution, given to a chart in place of the server's stream.
/// </summary>
public class StaticDataSeriesInput
{
    public Guid ScriptExecutionId { get; set; }

    public string FileName { get; set; } = string.Empty;

    public List<ScriptExecutionOutputLineDto> Lines { get; set; } = [];
}
