/*
 * Command that carries the channel id for removing a test cell, plus a flag for automatic removal.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class RemoveTestCell : CommandBase, IChannelId
{
	public Guid ChannelId { get; set; }
	/// <summary>
	/// The flag is init-only, so it cannot change after the object initializer runs, while
	/// ChannelId stays settable. It is false when not given.
	/// </summary>
	public bool AutoRemove { get; init; }
}
