/*
 * Blocks a manual channel assignment when the channel holds a cell with a pat button. A non-empty
 * ChannelId is required first, and auto-assigned items skip the channel lookup.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAsignment;

public class CheckChannelForPatButton<T> : ValidatorBase<T> where T : IChannelId, IAutoAssigned
{

	/// <summary>
	/// Both fields go into one object so the checks share a rule. CascadeMode.Stop skips the lookup
	/// after an empty ChannelId, so only code -0 or -1 is reported.
	/// </summary>
	public CheckChannelForPatButton(IReadModelReader<AssignableCell> assignableCellsReader) =>

		RuleFor(item => new { item.ChannelId, item.AutoAssigned })
			.Cascade(CascadeMode.Stop)
			.NotNull()
			.Must(item => item.ChannelId != Guid.Empty)
			.WithName(nameof(CheckChannelForPatButton<T>))
			.WithErrorCode($@"{nameof(CheckChannelForPatButton<T>)}-0")
			.WithMessage($"ChannelId is empty.")
			.Must(item =>
			{
				if (item.AutoAssigned) return true;

				// Reads the assignable cells on every validation. Single throws unless exactly one
				// cell matches the channel, and the rule fails when that cell has a pat button.
				return !assignableCellsReader.Get().Single(cell => cell.ChannelId == item.ChannelId).HasPatButton;
			})
			.WithName(nameof(CheckChannelForPatButton<T>))
			.WithErrorCode($@"{nameof(CheckChannelForPatButton<T>)}-1")
			.WithMessage($"TestCell with pat button is inserted in this channel. You cannot assign a cell manually to this channel.");
}
