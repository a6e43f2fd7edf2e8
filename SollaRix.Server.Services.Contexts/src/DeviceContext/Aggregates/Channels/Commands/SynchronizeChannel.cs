/*
 * Carries one channel's data as a command tied to ChannelAggregate, exposing its device id and
 * serial number through the IDeviceId and ISerialNumber interfaces.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands;

[BelongsToAggregateAttribute(typeof(ChannelAggregate))]
public class SynchronizeChannel : CommandBase, IDeviceId, ISerialNumber
{
    public int ChannelNumber { get; set; }
    /// <summary>
    /// Defaults to "unknown", so Path is non-null unless a caller sets null.
    /// </summary>
    public string Path { get; set; } = "unknown";
    public Guid DeviceId { get; set; }
    /// <summary>
    /// Nullable, so a command may leave the channel type unset.
    /// </summary>
    public ChannelType? ChannelType { get; set; }
    public string? SerialNumber { get; set; }
    /// <summary>
    /// Starts empty so callers can add without a null check; same-type duplicates are not filtered
    /// here.
    /// </summary>
    public IList<IChannelCapability> Capabilities { get; set; } = new List<IChannelCapability>();
}
