/*
 * Blocks a manual assignment to a device channel that already holds a test cell without a pat
 * button. DeviceId and ChannelId must both be non-empty first, and auto-assigned items skip the
 * lookup.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

public class CheckChannelFree<T> : ValidatorBase<T> where T : IDeviceId, IChannelId, IAutoAssigned
{
	/// <summary>
	/// CascadeMode.Stop keeps the read model from being queried when either id is Guid.Empty; only
	/// code -0 is reported then.
	/// </summary>
	public CheckChannelFree(IReadModelReader<TestCell> testCellReader) =>

		RuleFor(item => new { item.DeviceId, item.ChannelId, item.AutoAssigned })
				.Cascade(CascadeMode.Stop)
				.NotNull()
				.Must(item => item.DeviceId != Guid.Empty && item.ChannelId != Guid.Empty)
				.WithName(nameof(CheckChannelFree<T>))
				.WithErrorCode($@"{nameof(CheckChannelFree<T>)}-0")
				.WithMessage($"DeviceId or ChannelId is empty.")
				.Must(item =>
				{
					if (item.AutoAssigned) return true;

					// Gives null when no cell sits at this device and channel, and throws if more
					// than one does.
					var testCell = testCellReader.Get().SingleOrDefault(tc => tc.DeviceId == item.DeviceId && tc.ChannelId == item.ChannelId);
					if (testCell?.HasPatButton == true) return true;
					if (testCell == null) return true;

					// Reached only for an existing cell without a pat button, which fails with
					// code -1.
					return false;
				})
				.WithName(nameof(CheckChannelFree<T>))
				.WithErrorCode($@"{nameof(CheckChannelFree<T>)}-1")
				.WithMessage($"The selected channel is occupied by another cell. See \"Test Cells\" menu. Remove cell first and insert appropriate one.");
}
