/*
 * Rejects a missing or non-positive electrolyte volume on any model exposing IElectrolyteVolume.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class ElectrolyteVolume<T> : ValidatorBase<T>
        where T : IElectrolyteVolume
    {
        public ElectrolyteVolume()
        {
            // Both checks sit in one chain: null fails NotNull, 0 or -1 fail GreaterThan(0), and 1
            // passes.
            RuleFor(item => item.ElectrolyteVolume)
                .NotNull()
                .GreaterThan(0)
                .BuildWithError();
        }
    }
}
