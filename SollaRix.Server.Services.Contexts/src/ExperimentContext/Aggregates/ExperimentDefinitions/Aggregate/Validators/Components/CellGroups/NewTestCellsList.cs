/*
 * Validates the list of new test cell ids: it must not be null, must hold no repeated id, and each
 * id must be found in the test cell read model.
 */
using System;
using System.Linq;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.TestCells;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class NewTestCellsList<T> : ValidatorBase<T> where T : INewTestCells
{
    public NewTestCellsList(IReadModelReader<TestCell> testCellReader)
    {
        RuleFor(item => item.NewTestCells)
            .Cascade(CascadeMode.Stop)
            .NotNull()
            .WithErrorCode("NewTestCells-0")
            .Must(list => list.GroupBy(testCellId => testCellId).All(item => item.Count() == 1))
            .WithName("NewTestCells")
            .WithErrorCode("NewTestCells-2")
            .WithMessage("List contains duplicate test cells.")
            .Must(list => list.Aggregate(true,
                (current, testCellId) => current &
                                         (testCellReader.Get().SingleOrDefault(item => item.ResponseId == testCellId) != null)))
            .WithName("NewTestCells")
            .WithErrorCode("NewTestCells-1")
            .WithMessage("At least one test cell does not exist");
    }
}
