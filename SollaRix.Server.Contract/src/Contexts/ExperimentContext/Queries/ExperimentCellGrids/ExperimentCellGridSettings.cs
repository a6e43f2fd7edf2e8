/*
 * Display settings for the experiment cell grid: graph layout index and labels, chart sync, auto
 * scroll, and channel log options.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentCellGrids;

public class ExperimentCellGridSettings
{
    public int GraphLayoutIndex { get; set; }

    public bool ShowGraphLabels { get; set; }

    public bool IsSyncCharts { get; set; }
    public bool IsAutoScroll { get; set; }
    /// <summary>
    /// Defaults: the channel log starts expanded with an empty filter.
    /// </summary>
    public bool ChannelLogIsExpanded { get; set; } = true;
    public string ChannelLogFilter { get; set; } = string.Empty;

    /// <summary>
    /// Starts with Information, Warning and Error selected; the initializer builds a new array for
    /// each instance, so changing one instance's array does not affect another.
    /// </summary>
    public ControllerLogDataSeverity[]
        ChannelLogSeverity
    {
        get;
        set;
    } =
    {
        ControllerLogDataSeverity.Information, ControllerLogDataSeverity.Warning,
            ControllerLogDataSeverity.Error
    };
}
