/*
 * Checks a cell composition. Each of seven parts must be present and the electrolyte volume must
 * be above zero. Every part that is present must also have a material id and a name of 1 to 50
 * characters.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Components.Composition;

/// <summary>
/// T may be any type implementing the composition interface, so several command types can share one
/// set of rules.
/// </summary>
public class CellsCompositionInternal<T> : ValidatorBase<T> where T : ICellsCompositionInternal
{
    public CellsCompositionInternal()
    {
        this.RuleFor(item => item.Electrolyte).NotNull().BuildWithError();

        this.RuleFor(item => item.InsulationSleeve).NotNull().BuildWithError();

        this.RuleFor(item => item.LowerPlunger).NotNull().BuildWithError();

        this.RuleFor(item => item.SealingRing).NotNull().BuildWithError();

        this.RuleFor(item => item.Electrode1).NotNull().BuildWithError();

        this.RuleFor(item => item.UpperPlunger).NotNull().BuildWithError();

        this.RuleFor(item => item.Electrode2).NotNull().BuildWithError();

        // A value of 0 or below fails, and a null volume fails on NotNull before the comparison
        // applies.
        this.RuleFor(item => item.ElectrolyteVolume).NotNull().GreaterThan(0).BuildWithError();

        // The condition guards the nested Electrolyte.MaterialId and Electrolyte.Name expressions,
        // so a missing Electrolyte reports only its own not-null error and is never dereferenced.
        When(item => item.Electrolyte != null, () =>
        {
            this.RuleFor(item => item.Electrolyte.MaterialId).NotNull().BuildWithError();
            // Length bounds are inclusive: a 50-character name passes, while an empty or
            // 51-character name fails.
            this.RuleFor(item => item.Electrolyte.Name).NotNull().Length(1, 50).BuildWithError();
        });

        When(item => item.InsulationSleeve != null, () =>
        {
            this.RuleFor(item => item.InsulationSleeve.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.InsulationSleeve.Name).NotNull().Length(1, 50).BuildWithError();
        });

        When(item => item.LowerPlunger != null, () =>
        {
            this.RuleFor(item => item.LowerPlunger.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.LowerPlunger.Name).NotNull().Length(1, 50).BuildWithError();
        });

        When(item => item.SealingRing != null, () =>
        {
            this.RuleFor(item => item.SealingRing.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.SealingRing.Name).NotNull().Length(1, 50).BuildWithError();
        });

        When(item => item.Electrode1 != null, () =>
        {
            this.RuleFor(item => item.Electrode1.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.Electrode1.Name).NotNull().Length(1, 50).BuildWithError();
        });

        When(item => item.UpperPlunger != null, () =>
        {
            this.RuleFor(item => item.UpperPlunger.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.UpperPlunger.Name).NotNull().Length(1, 50).BuildWithError();
        });

        // Each part repeats this pattern, so adding a part needs both a top-level NotNull rule and
        // its own guarded block.
        When(item => item.Electrode2 != null, () =>
        {
            this.RuleFor(item => item.Electrode2.MaterialId).NotNull().BuildWithError();
            this.RuleFor(item => item.Electrode2.Name).NotNull().Length(1, 50).BuildWithError();
        });
    }
}
