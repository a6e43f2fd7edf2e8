/*
 * Command that assigns an experiment cell in a cell group to a device channel. It carries five
 * ids, both names and an AutoAssigned flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class AssignTestCell : CommandBase, IDeviceId, IChannelId, IExperimentId, ICellGroupId, IExperimentCellId
{
	/// <summary>
	/// ExperimentId and CellGroupId are init-only, while the remaining ids can be set after
	/// construction.
	/// </summary>
	public Guid ExperimentId { get; init; }
	public Guid CellGroupId { get; init; }
	public Guid ExperimentCellId { get; set; }
	public Guid DeviceId { get; set; }
	public Guid ChannelId { get; set; }
	/// <summary>
	/// Unlike InsertTestCell, this command does not implement IDeviceName or IChannelName, so the
	/// names are carried without those markers.
	/// </summary>
	public string DeviceName { get; set; }
	public string ChannelName { get; set; }
	/// <summary>
	/// The flag defaults to false when the sender omits it.
	/// </summary>
	public bool AutoAssigned { get; set; }
}
