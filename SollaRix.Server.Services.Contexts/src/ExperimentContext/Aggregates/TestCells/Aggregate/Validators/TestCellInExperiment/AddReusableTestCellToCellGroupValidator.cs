/*
 * Validates AddReusableTestCellToCellGroup commands by combining four components from the
 * TestCellInExperiment components namespace. They cover the cell group id, the experiment id, the
 * experiment cell id and the tag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Commands.TestCellInExperiment;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment
{
    public class AddReusableTestCellToCellGroupValidator : CommandValidator<AddReusableTestCellToCellGroup>
    {
        public AddReusableTestCellToCellGroupValidator()
        {
            Include(new CellGroupId<AddReusableTestCellToCellGroup>());
            Include(new ExperimentId<AddReusableTestCellToCellGroup>());
            Include(new ExperimentCellId<AddReusableTestCellToCellGroup>());
            // This CellTag comes from the TestCellInExperiment components and takes no read-model
            // reader. It is a different type from the uniqueness-checking CellTag under
            // TestCell.Components.
            Include(new CellTag<AddReusableTestCellToCellGroup>());
        }
    }
}
