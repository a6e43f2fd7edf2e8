using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

/// <summary>
/// DTO with dashboard statistics
/// </summary>
public record DashboardStatisticsDto : IServerDto
{
    /// <summary>
    /// Number of all experiments
    /// </summary>
    public long ExperimentCount { get; init; }

    /// <summary>
    /// Number of running experiments
    /// </summary>
    public long RunningExperimentCount { get; init; }

    /// <summary>
    /// Number of all scripts
    /// </summary>
    public long ScriptCount { get; init; }

    /// <summary>
    /// Number of running scripts
    /// </summary>
    public long RunningScriptCount { get; init; }

    /// <summary>
    /// Number of all test cells
    /// </summary>
    public long TestCellCount { get; init; }

    /// <summary>
    /// Number of running test cells
    /// </summary>
    public long RunningTestCellCount { get; init; }

    /// <summary>
    /// Ids of the running test cells, if any
    /// </summary>
    public List<Guid> RunningTestCellIds { get; init; } = [];

    /// <summary>
    /// Number of all testers
    /// </summary>
    public long ControllerCount { get; init; }

    /// <summary>
    /// Number of all channels
    /// </summary>
    public long ChannelCount { get; init; }

    /// <summary>
    /// CPU usage
    /// </summary>
    public ushort CpuUsagePercent { get; init; }

    /// <summary>
    /// Disk usage
    /// </summary>
    public ushort DiskUsagePercent { get; init; }

    /// <summary>
    /// RAM usage
    /// </summary>
    public ushort RamUsagePercent { get; init; }
}
