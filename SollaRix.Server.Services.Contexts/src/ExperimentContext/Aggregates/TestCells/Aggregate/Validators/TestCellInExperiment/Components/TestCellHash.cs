/*
 * Requires the Hash of any model exposing ITestCellHash to be present.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class TestCellHash<T> : ValidatorBase<T>
        where T : ITestCellHash
    {
        public TestCellHash()
        {
            // Only null is rejected; there is no empty or length check, so any non-null hash value
            // passes.
            RuleFor(item => item.Hash)
                .NotNull()
                .BuildWithError();
        }
    }
}
