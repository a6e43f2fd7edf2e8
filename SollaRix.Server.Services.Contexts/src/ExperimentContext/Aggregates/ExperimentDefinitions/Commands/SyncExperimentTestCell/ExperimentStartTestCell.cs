/*
 * Carries the test cell, device and channel ids together with the device name and channel name to
 * ExperimentDefinitionAggregate. It is the only command here that implements IDeviceName. It
 * imports interfaces from the cell assignment, cell assembly and test cell sync namespaces and
 * holds no logic.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

[BelongsToAggregate(typeof(ExperimentDefinitionAggregate), exposeAsEndpoint: false)]
public class ExperimentStartTestCell : CommandBase,
                                    ITestCellId,
                                    IDeviceId,
                                    IChannelId,
                                    IDeviceName,
                                    IChannelName
{
    public Guid TestCellId { get; set; }
    public Guid DeviceId { get; set; }
    /// <summary>
    /// Like ExperimentInsertTestCell, it sends ids for the whole placement. It adds a device name
    /// but has no inserted state.
    /// </summary>
    public Guid ChannelId { get; set; }

    /// <summary>
    /// Plain settable strings. Both this and ChannelName are null when not set.
    /// </summary>
    public string DeviceName { get; set; }

    public string ChannelName { get; set; }
}
