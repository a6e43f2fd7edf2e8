/*
 * Builds the full validator for the CreateTestCellInExperiment command by including reusable
 * component validators, each adding its own rules against the same command. Only the cell tag
 * component takes a dependency, so the test cell reader passed in goes to it alone. The
 * experiment, cell group, experiment cell and both electrode weight checks are built without
 * arguments.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateTestCellInExperiments.Validators
{
    public class CreateTestCellInExperimentValidator : CommandValidator<CreateTestCellInExperiment>
    {
        public CreateTestCellInExperimentValidator(IReadModelReader<TestCell> testCellReader)
        {
            // This component is written with its namespace path, because its Experiment namespace
            // is not among the imports above.
            Include(new Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Experiment.ExperimentId<CreateTestCellInExperiment>());
            Include(new CellGroupId<CreateTestCellInExperiment>());
            Include(new ExperimentCellId<CreateTestCellInExperiment>());
            // This is the one included rule set that queries stored data, so results change as
            // test cells are added.
            Include(new CreateTestCellInExperimentCellTag<CreateTestCellInExperiment>(testCellReader));
            Include(new Electrode1Weight<CreateTestCellInExperiment>());
            Include(new Electrode2Weight<CreateTestCellInExperiment>());
        }
    }
}
