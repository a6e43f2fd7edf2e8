/*
 * Command carrying a device's header file and header field list so a field list can be prepared
 * for one measurement of a composer on a device channel.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Experiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Commands;

[BelongsToAggregate(typeof(ExperimentExecutionChannelAggregate))]
public class PrepareFieldListForMeasurement : CommandBase, IMeasurementId, IDeviceId, IChannelId, IComposerId
{
    /// <summary>
    /// Header file for device
    /// </summary>
    public string? File { get; set; }

    public Guid ChannelId { get; set; }

    public Guid DeviceId { get; set; }

    /// <summary>
    /// Composer Id
    /// </summary>
    public Guid ComposerId { get; set; }

    /// <summary>
    /// Message Id
    /// </summary>
    public Guid MeasurementId { get; set; }

    /// <summary>
    /// Time and message count arrive as raw strings; no parsing or format is enforced here.
    /// </summary>
    public string? Time { get; set; }

    public string? MsgCount { get; set; }

    /// <summary>
    /// Null when not supplied, unlike the field collections on PrepareMeasurement, which start
    /// empty.
    /// </summary>
    public List<HeaderFieldType>? HeaderFields { get; set; }
}
