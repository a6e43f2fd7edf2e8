/*
 * Requires a command's TestCellsPropertiesList to be present, reporting a missing list through
 * BuildWithError. The entries themselves are not checked.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class TestCellsPropertiesList<T>
    : ValidatorBase<T> where T : ITestCellsPropertiesList
{
    public TestCellsPropertiesList()
    {
        RuleFor(item => item.TestCellsPropertiesList).NotNull().BuildWithError();
    }
}
