/*
 * Checks that a cell build carries all seven of its component materials, and that each one present
 * has an identifier and a short name. Every slot gets a FluentValidation rule that it is not null.
 * A separate block for each slot then checks that slot's MaterialId and Name, but only when the
 * slot is set. The generic parameter lets any type that implements ICellBuildMaterials be
 * validated with the same rules.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

/// <summary>
/// Declares no state of its own, so all behaviour comes from the rules registered in the
/// constructor on top of ValidatorBase&lt;T&gt;.
/// </summary>
public class CellBuildMaterial<T> : ValidatorBase<T>
    where T : ICellBuildMaterials
{
    public CellBuildMaterial()
    {
        // These slot-level rules are the only ones that report a missing material, because the
        // nested checks further down are skipped for a null slot.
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
        
        // The When guard keeps the nested expressions from reading MaterialId or Name through a
        // null ElectrolyteMaterial. Without it, evaluating those rules would fail instead of
        // returning a validation error.
        When(item => item.ElectrolyteMaterial != null, () =>
        {
            RuleFor(item => item.ElectrolyteMaterial.MaterialId)
                .NotNull()
                .BuildWithError();
            
            // Name must be 1 to 50 characters long. For example, "" fails with length 0, a
            // 51-character name fails, and a null name is caught by NotNull.
            RuleFor(item => item.ElectrolyteMaterial.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        When(item => item.InsulationSleeveMaterial != null, () =>
        {
            RuleFor(item => item.InsulationSleeveMaterial.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.InsulationSleeveMaterial.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        When(item => item.LowerPlungerMaterial != null, () =>
        {
            RuleFor(item => item.LowerPlungerMaterial.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.LowerPlungerMaterial.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        When(item => item.SealingRingMaterial != null, () =>
        {
            RuleFor(item => item.SealingRingMaterial.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.SealingRingMaterial.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        When(item => item.Electrode1Material != null, () =>
        {
            RuleFor(item => item.Electrode1Material.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.Electrode1Material.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        When(item => item.UpperPlungerMaterial != null, () =>
        {
            RuleFor(item => item.UpperPlungerMaterial.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.UpperPlungerMaterial.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
        
        // All seven When blocks follow the same pattern, so changing a limit such as the
        // 50-character maximum means editing each block.
        When(item => item.Electrode2Material != null, () =>
        {
            RuleFor(item => item.Electrode2Material.MaterialId)
                .NotNull()
                .BuildWithError();
            
            RuleFor(item => item.Electrode2Material.Name)
                .NotNull()
                .Length(1, 50)
                .BuildWithError();
        });
    }
}
