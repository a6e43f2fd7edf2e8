/*
 * Holds one snapshot of data collection: an entry per collector with its progress patch, queue
 * size and optional metrics, plus script execution counts in the created, queued, running and
 * paused states, a data rate, runtime states and controller counts by connection state.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Metrics;
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

public record CollectorStateOverviewDto : IServerDto
{
    public Guid Id { get; set; }
    public required CollectorStateOverviewCollectorDto[] Collectors { get; set; }
    public double DataRate { get; set; }
    public int CreatedScriptExecutionCount { get; set; }
    public int QueuedScriptExecutionCount { get; set; }
    public int RunningScriptExecutionCount { get; set; }
    public int PausedScriptExecutionCount { get; set; }

    public required ScriptExecutionRuntimeStateDto[] RuntimeStates { get; set; }
    public required CollectorControllerStateOverviewDto Controllers { get; set; }
}

/// <summary>
/// All four counts are required, so an object initializer must set each one or the code does not
/// compile.
/// </summary>
public record CollectorControllerStateOverviewDto
{
    public required int Connected { get; set; }
    public required int WaitingForUpdate { get; set; }
    public required int Disconnected { get; set; }
    public required int Other { get; set; }
}

public record struct CollectorStateOverviewCollectorDto
{
    public ScriptExecutionProgressPatchDto Patch { get; set; }
    public int QueueSize { get; set; }
    /// <summary>
    /// Nullable, so consumers must handle a collector entry that carries no metrics map.
    /// </summary>
    public Dictionary<string, MetricsDto>? Metrics { get; set; }
}
