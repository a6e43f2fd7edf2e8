using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Experiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

/// <summary>
/// Describes a new measurement for a cell, repeating run, cell group and composer details so the
/// receiver needs no further lookups.
/// </summary>
[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class AddMeasurementToCell : CommandBase
{
    public string? ExperimentName { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public string? CellTag { get; set; }

    /// <summary>
    /// Identifier of the corresponding cell's group
    /// </summary>
    public Guid CellGroupId { get; set; }

    public string? CellGroupName { get; set; }

    public Guid ExperimentExecutionId { get; set; }

    /// <summary>
    /// Composer Name
    /// </summary>
    public string? ComposerName { get; set; }

    /// <summary>
    /// Composer Id
    /// </summary>
    public Guid ComposerId { get; set; }

    /// <summary>
    /// Script ID
    /// </summary>
    public Guid ScriptId { get; set; }

    /// <summary>
    /// Message Id
    /// </summary>
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// Identifier of the utilized header field list
    /// </summary>
    public Guid FieldListId { get; set; }

    public string? FileName { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<FieldDetails> FieldDetailsList { get; set; } = [];

    /// <summary>
    /// Keyed by Guid, then string label, giving an integer code; starts as an empty dictionary, so
    /// it is never null unless set to null.
    /// </summary>
    public Dictionary<Guid, Dictionary<string, int>> StringIntegerMapping { get; set; } = [];

    /// <summary>
    /// Marks the measurement as a log file rather than regular data.
    /// </summary>
    public bool IsLogfile { get; set; }

    public bool HardwareReductionEnabled { get; set; }
}
