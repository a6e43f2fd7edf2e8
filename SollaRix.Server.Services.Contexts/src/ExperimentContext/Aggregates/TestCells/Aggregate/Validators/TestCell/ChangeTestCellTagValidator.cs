/*
 * Validates ChangeTestCellTag commands by reusing the shared CellTag component. That component
 * checks the new tag against the stored test cells, then checks it is non-empty, filename-conform
 * and at most 50 characters long.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using TestCellModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class ChangeTestCellTagValidator : CommandValidator<ChangeTestCellTag>
    {
        public ChangeTestCellTagValidator(IReadModelReader<TestCellModel> testCellReader)
        {
            // The read-model reader is passed through so CellTag can compare the requested tag
            // with the tags already stored.
            Include(new CellTag<ChangeTestCellTag>(testCellReader));

        }
    }
}
