/*
 * Builds the validation for ChangeCellGroupNumberOfCells from three component rules: the cell
 * group id, the reusable cell list checked against the reusable-cell read model, and the new cell
 * list checked against the test-cell read model.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups
{
    public class ChangeCellGroupNumberOfCellsValidator : CommandValidator<ChangeCellGroupNumberOfCells>
    {
        /// <summary>
        /// Each reader is handed only to the rule for its own list.
        /// </summary>
        public ChangeCellGroupNumberOfCellsValidator(IReadModelReader<ReusableTestCell> reusableTestCellReader,
            IReadModelReader<TestCell> testCellReader)
        {
            Include(new CellGroupId<ChangeCellGroupNumberOfCells>());
            Include(new ReusableTestCellsList<ChangeCellGroupNumberOfCells>(reusableTestCellReader));    
            Include(new NewTestCellsList<ChangeCellGroupNumberOfCells>(testCellReader));
        }
    }
}
