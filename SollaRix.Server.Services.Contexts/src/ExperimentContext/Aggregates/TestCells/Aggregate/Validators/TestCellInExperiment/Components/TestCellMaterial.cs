/*
 * Validates the material of any ITestCellMaterial model: the material must exist, and only then
 * are its MaterialId and Name checked.
 */
using FluentValidation;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components
{
    public class TestCellMaterial<T> : ValidatorBase<T>
        where T : ITestCellMaterial
    {
        public TestCellMaterial()
        {
            RuleFor(item => item.Material)
                .NotNull()
                .BuildWithError();

            // The When guard keeps the nested rules from dereferencing a null Material, so a null
            // material yields only the NotNull failure above.
            When(item => item.Material is not null, () =>
            {
                RuleFor(item => item.Material.MaterialId)
                    .NotNull()
                    .BuildWithError();

                // A null name fails NotNull, and an empty name fails Length because it must have 1
                // to 50 characters.
                RuleFor(item => item.Material.Name)
                    .NotNull()
                    .Length(min: 1, max: 50)
                    .BuildWithError();
            });
        }
    }
}
