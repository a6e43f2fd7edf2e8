/*
 * Validates CreateTestCell commands by combining two shared components. The first requires the tag
 * to be unique among stored cells, non-empty, filename-conform and at most 50 characters; the
 * second requires EepromContent to be non-empty.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCell;
using TestCellModel = SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells.TestCell;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell
{
    public class CreateTestCellValidator : CommandValidator<CreateTestCell>
    {
        public CreateTestCellValidator(IReadModelReader<TestCellModel> testCellReader)
        {
            // The reader lets the tag rule check uniqueness against the existing cells.
            Include(new CellTag<CreateTestCell>(testCellReader));
            // Adds the EEPROM content rule, which only the create validator uses here.
            Include(new EepromContent<CreateTestCell>());
        }
    }
}
