/*
 * Validates the seven material references on a test cell with FluentValidation rules. Each
 * material must be present. When it is present, its MaterialId must be set and its Name must be 1
 * to 50 characters. The field checks sit inside When guards keyed on the material itself, so a
 * missing material gives one NotNull failure instead of an exception.
 */
using System.Linq.Expressions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCellInExperiment.Components;

/// <summary>
/// The generic parameter lets this validator run on any type that implements ITestCellMaterials,
/// using that interface's seven material properties.
/// </summary>
public class TestCellMaterials<T> : ValidatorBase<T> where T : ITestCellMaterials
{
    public TestCellMaterials()
    {
        // A null material fails here, and the matching When block below then skips that material's
        // field rules.
        RuleFor(item => item.ElectrolyteMaterial)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.InsulationSleeveMaterial)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.LowerPlungerMaterial)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.SealingRingMaterial)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.Electrode1Material)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.UpperPlungerMaterial)
            .NotNull()
            .BuildWithError();

        RuleFor(item => item.Electrode2Material)
            .NotNull()
            .BuildWithError();

        // The guard is needed because evaluating ElectrolyteMaterial.MaterialId on a null material
        // would throw instead of reporting a validation failure.
        When(item => item.ElectrolyteMaterial != null, () =>
        {
            RuleFor(item => item.ElectrolyteMaterial.MaterialId)
                .NotNull()
                .BuildWithError();

            // NotNull reports a missing name, and Length then checks the bounds. An empty string
            // fails the minimum of 1, and a 51-character name fails the maximum of 50.
            RuleFor(item => item.ElectrolyteMaterial.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        When(item => item.InsulationSleeveMaterial != null, () =>
        {
            RuleFor(item => item.InsulationSleeveMaterial.MaterialId)
                .NotNull()
                .BuildWithError();

            RuleFor(item => item.InsulationSleeveMaterial.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        When(item => item.LowerPlungerMaterial != null, () =>
        {
            RuleFor(item => item.LowerPlungerMaterial.MaterialId)
                .NotNull()
                .BuildWithError();

            RuleFor(item => item.LowerPlungerMaterial.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        When(item => item.SealingRingMaterial != null, () =>
        {
            RuleFor(item => item.SealingRingMaterial.MaterialId)
                .NotNull()
                .BuildWithError();

            RuleFor(item => item.SealingRingMaterial.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        // Electrode1Material and Electrode2Material are checked independently. Both must pass for
        // the whole object to be valid.
        When(item => item.Electrode1Material != null, () =>
        {
            RuleFor(item => item.Electrode1Material.MaterialId)
                .NotNull()
                .BuildWithError();

            RuleFor(item => item.Electrode1Material.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        When(item => item.UpperPlungerMaterial != null, () =>
        {
            RuleFor(item => item.UpperPlungerMaterial.MaterialId)
                .NotNull()
                .BuildWithError();

            RuleFor(item => item.UpperPlungerMaterial.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });

        When(item => item.Electrode2Material != null, () =>
        {
            RuleFor(item => item.Electrode2Material.MaterialId)
                .NotNull()
                .BuildWithError();

            // This is the same name rule as for every other material. For example, a 50-character
            // name passes, but a 51-character name gives an error for Electrode2Material.Name
            // only.
            RuleFor(item => item.Electrode2Material.Name)
                .NotNull()
                .Length(min: 1, max: 50)
                .BuildWithError();
        });
    }
}
