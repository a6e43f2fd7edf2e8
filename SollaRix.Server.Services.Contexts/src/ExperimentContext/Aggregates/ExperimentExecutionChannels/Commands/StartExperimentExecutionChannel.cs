/*
 * Command starting an experiment execution channel, carrying experiment, cell group, device,
 * channel and cell identity, two electrode weights, the hardware data reduction flag and the
 * scripts to run. Each script is described by a CreateScript entry holding its ids, list position,
 * completion flag and composer name.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

/// <summary>
/// The only command here passing true as the attribute's second argument; every other command uses
/// the one-argument form.
/// </summary>
[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate), true)]
public class StartExperimentExecutionChannel : CommandBase, IDeviceId, IChannelId
{
    public string? ExperimentName { get; set; }

    public bool HardwareDataReductionEnabled { get; set; }

    public Guid ExperimentExecutionId { get; set; }

    public Guid CellGroupId { get; set; }

    public string? CellGroupName { get; set; }

    public Guid DeviceId { get; set; }

    public Guid ChannelId { get; set; }

    public string? ChannelName { get; set; }

    public string? DeviceName { get; set; }

    public string? CellTag { get; set; }

    public decimal Electrode1Weight { get; set; }

    public decimal Electrode2Weight { get; set; }

    /// <summary>
    /// Nullable list, so a start without scripts may arrive as null rather than as an empty list.
    /// </summary>
    public IList<CreateScript>? Scripts { get; set; }
}

public class CreateScript() {
    /// <summary>
    /// Script ID
    /// </summary>
    public Guid ScriptId { get; set; }

    /// <summary>
    /// Composer ID
    /// </summary>
    public Guid ComposerId { get; set; }

    /// <summary>
    /// A plain int; nothing here keeps positions unique, contiguous or non-negative.
    /// </summary>
    public int PositionInList { get; set; }

    public bool IsComplete { get; set; }

    public string? ComposerName { get; set; }
}
