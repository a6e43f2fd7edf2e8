/*
 * Builds command validators for test-cell change commands by combining reusable component rules
 * through Include. The state-change validator checks acceptable transitions, the target state and
 * the test cell id. The tag-change validator checks the cell tag and the test cell id.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.SyncExperimentTestCell;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.SyncExperimentTestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.SyncExperimentTestCell;

/// <summary>
/// All rules are registered in the constructor, so any new check for this command belongs there.
/// </summary>
public class ExperimentChangeTestCellStateValidator : CommandValidator<ExperimentChangeTestCellState>
{
    public ExperimentChangeTestCellStateValidator()
    {
        Include(new AcceptableTransitions<ExperimentChangeTestCellState>());
        Include(new TestCellState<ExperimentChangeTestCellState>());
        Include(new TestCellId<ExperimentChangeTestCellState>());
    }
}

/// <summary>
/// This validator shares the TestCellId rule with the state validator but does not check
/// transitions.
/// </summary>
public class ExperimentChangeTestCellTagValidator : CommandValidator<ExperimentChangeTestCellTag>
{
    public ExperimentChangeTestCellTagValidator()
    {
        Include(new CellTag<ExperimentChangeTestCellTag>());
        Include(new TestCellId<ExperimentChangeTestCellTag>());
    }
}
