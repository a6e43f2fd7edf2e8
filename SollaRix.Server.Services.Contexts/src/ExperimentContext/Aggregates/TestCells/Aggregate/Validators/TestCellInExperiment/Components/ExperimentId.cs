/*
 * Requires a real experiment identifier on any model exposing IExperimentId.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class ExperimentId<T> : ValidatorBase<T>
        where T : IExperimentId
    {
        public ExperimentId()
        {
            // NotNull catches a missing id and NotEqual(Guid.Empty) catches one left at its
            // default value, so only a non-zero Guid passes.
            RuleFor(item => item.ExperimentId)
                .NotNull()
                .NotEqual(Guid.Empty)
                .BuildWithError();
        }
    }
}
