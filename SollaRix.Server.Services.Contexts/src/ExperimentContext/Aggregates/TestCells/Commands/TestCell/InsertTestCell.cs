/*
 * Command that carries a device and a channel, each by id and by name, for a test cell, plus a
 * pat-button flag. The four device and channel values are each exposed through a matching marker
 * interface.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class InsertTestCell : CommandBase, IDeviceId, IChannelId, IDeviceName, IChannelName
{
    public Guid DeviceId { get; set; }
    public Guid ChannelId { get; set; }
    public string DeviceName { get; set; }
    public string ChannelName { get; set; }
    /// <summary>
    /// The flag has no interface and defaults to false when it is omitted.
    /// </summary>
    public bool HasPatButton { get; set; }
}
