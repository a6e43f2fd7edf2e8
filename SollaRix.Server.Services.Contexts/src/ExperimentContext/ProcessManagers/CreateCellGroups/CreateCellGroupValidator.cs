/*
 * Validation rules for CreateCellGroup, built from reusable component validators for the cell
 * group's id, description, name and temperature and for its reusable and new test cell lists. Only
 * the two list validators receive read model readers to check against.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ReusableTestCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;

public class CreateCellGroupValidator : CommandValidator<CreateCellGroup>
{
    public CreateCellGroupValidator(
        IReadModelReader<ReusableTestCell> reusableTestCellReader,
        IReadModelReader<TestCell> testCellReader)
    {
        // FluentValidation's Include merges each component validator's rules into this one, so all
        // six sets run against the same CreateCellGroup instance.
        Include(new CellGroupId<CreateCellGroup>());
        Include(new CellGroupDescription<CreateCellGroup>());
        Include(new CellGroupName<CreateCellGroup>());
        Include(new CellGroupTemperature<CreateCellGroup>());
        Include(new ReusableTestCellsList<CreateCellGroup>(reusableTestCellReader));
        Include(new NewTestCellsList<CreateCellGroup>(testCellReader));
    }
}
