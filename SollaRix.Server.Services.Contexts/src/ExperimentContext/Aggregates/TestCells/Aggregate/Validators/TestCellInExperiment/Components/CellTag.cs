/*
 * Validates the cell tag of any model exposing ICellTag, requiring it to be non-blank and from 1
 * to 50 characters long.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class CellTag<T> : ValidatorBase<T>
        where T : ICellTag
    {
        public CellTag()
        {
            RuleFor(item => item.CellTag)
                .NotEmpty ()
                .BuildWithError();

            // This is a separate rule from the one above, so both run: an empty tag fails twice,
            // while a 51-character tag fails only here.
            RuleFor(item => item.CellTag)
                .Length(min: 1, max: 50)
                .BuildWithError();
        }
    }
}
