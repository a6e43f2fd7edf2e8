/*
 * Checks that the number of cells to remove lies between 0 and 1000 with both ends included, so a
 * negative count fails.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.CellGroups;

public class NumberOfCellsToRemove<T> : ValidatorBase<T> where T : INumberOfCellsToRemove
{
    public NumberOfCellsToRemove()
    {
        RuleFor(item => item.NumberOfCellsToRemove)
            .InclusiveBetween(0, 1000)
            .BuildWithError();
    }
}
