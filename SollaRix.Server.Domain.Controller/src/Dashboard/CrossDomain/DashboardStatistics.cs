/*
 * Init-only snapshot for the dashboard: totals and running counts for experiments, scripts and
 * test cells, plus CPU, disk and RAM usage percentages.
 */
namespace SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;


public record DashboardStatistics
{
    public long ExperimentCount { get; init; }

    public long RunningExperimentCount { get; init; }

    public long ScriptCount { get; init; }

    public long RunningScriptCount { get; init; }

    public long TestCellCount { get; init; }

    public long RunningTestCellCount { get; init; }

    /// <summary>
    /// Ids of the running test cells; starts as an empty list rather than null when not set.
    /// </summary>
    public List<Guid> RunningTestCellIds { get; init; } = [];

    public ushort CpuUsagePercent { get; init; }

    public ushort DiskUsagePercent { get; init; }

    public ushort RamUsagePercent { get; init; }
}
