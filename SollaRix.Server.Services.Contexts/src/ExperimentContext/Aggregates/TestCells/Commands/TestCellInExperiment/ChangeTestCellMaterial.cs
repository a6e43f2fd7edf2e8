/*
 * Command that carries a single material through ITestCellMaterial. This is the same shape as the
 * sealing-ring and upper-plunger events, minus their Hash.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

[BelongsToAggregate(typeof(TestCellAggregate), false)]
public class ChangeTestCellMaterial : CommandBase, ITestCellMaterial
{
	/// <summary>
	/// The material is null if the sender does not assign it.
	/// </summary>
	public ICellsMaterial Material { get; set; }
}
