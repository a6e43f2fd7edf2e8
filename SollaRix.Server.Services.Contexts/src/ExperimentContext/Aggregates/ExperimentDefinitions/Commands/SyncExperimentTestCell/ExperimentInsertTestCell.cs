/*
 * Describes a test cell placed on a device channel: the test cell, device and channel ids, the
 * channel name and an inserted state. These are sent to ExperimentDefinitionAggregate. Unlike most
 * test cell commands here, it carries no cell group id. It uses an enum from the SignalR test cell
 * notification contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentInsertTestCell : CommandBase,
                                        ITestCellId,
                                        IDeviceId,
                                        IChannelId,
                                        IChannelName
{
    public Guid TestCellId { get; set; }
    public Guid DeviceId { get; set; }
    /// <summary>
    /// The device and channel ids travel together with the test cell id, so the aggregate receives
    /// the full placement in one command.
    /// </summary>
    public Guid ChannelId { get; set; }

    public string ChannelName { get; set; }

    /// <summary>
    /// The property has the same name as its type, InsertedStateEnum. If unset, it carries the
    /// enum's zero value.
    /// </summary>
    public InsertedStateEnum InsertedStateEnum { get; set; }
}
