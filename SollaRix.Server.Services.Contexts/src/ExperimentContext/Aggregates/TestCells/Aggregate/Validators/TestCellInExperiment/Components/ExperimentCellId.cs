/*
 * Requires a usable experiment-cell identifier on any model exposing IExperimentCellId.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class ExperimentCellId<T> : ValidatorBase<T>
        where T : IExperimentCellId
    {
        public ExperimentCellId()
        {
            // Null fails NotNull, and the all-zero Guid that an unset identifier holds fails
            // NotEqual, so both an absent id and a default id are rejected.
            RuleFor(item => item.ExperimentCellId)
                .NotNull()
                .NotEqual (Guid.Empty)
                .BuildWithError();
        }
    }
}
