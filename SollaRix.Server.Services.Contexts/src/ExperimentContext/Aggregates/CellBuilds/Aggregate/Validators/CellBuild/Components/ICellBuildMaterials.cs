/*
 * Groups seven material slots of a cell build into one command contract, each typed as the aliased
 * ICellBuildCellsMaterial. The interface puts no non-null rule on any slot, so callers cannot
 * assume all seven are set.
 */
using ICellBuildCellsMaterial = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds.ICellBuildCellsMaterial;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate.Validators.CellBuild.Components;

public interface ICellBuildMaterials : ICommand
{
    ICellBuildCellsMaterial Electrode1Material { get; set; }
    ICellBuildCellsMaterial Electrode2Material { get; set; }
    ICellBuildCellsMaterial ElectrolyteMaterial { get; set; }
    ICellBuildCellsMaterial InsulationSleeveMaterial { get; set; }
    ICellBuildCellsMaterial LowerPlungerMaterial { get; set; }
    ICellBuildCellsMaterial SealingRingMaterial { get; set; }
    ICellBuildCellsMaterial UpperPlungerMaterial { get; set; }
}
