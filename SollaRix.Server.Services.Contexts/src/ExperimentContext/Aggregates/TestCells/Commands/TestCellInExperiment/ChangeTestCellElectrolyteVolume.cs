/*
 * Command that carries only a new electrolyte volume and has no ids beyond those in CommandBase.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellElectrolyteVolume: CommandBase, IElectrolyteVolume
{
	/// <summary>
	/// The volume is decimal and defaults to 0 when it is not set.
	/// </summary>
	public decimal ElectrolyteVolume { get; set; }
}
