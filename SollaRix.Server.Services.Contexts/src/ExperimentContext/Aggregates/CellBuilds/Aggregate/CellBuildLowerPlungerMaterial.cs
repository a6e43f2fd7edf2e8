/*
 * Holds the ID and name of the lower plunger material, as one ICellBuildCellsMaterial
 * implementation.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

public class CellBuildLowerPlungerMaterial: ICellBuildCellsMaterial
{
    public Guid MaterialId { get; set; }
    public string Name { get; set; }
}
