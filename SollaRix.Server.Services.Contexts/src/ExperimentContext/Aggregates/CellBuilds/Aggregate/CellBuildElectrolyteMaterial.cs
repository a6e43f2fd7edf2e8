/*
 * Holds the ID and name of the electrolyte material of a cell build, as an
 * ICellBuildCellsMaterial.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;

public class CellBuildElectrolyteMaterial: ICellBuildCellsMaterial
{
    public Guid MaterialId { get; set; }
    public string Name { get; set; }
}
