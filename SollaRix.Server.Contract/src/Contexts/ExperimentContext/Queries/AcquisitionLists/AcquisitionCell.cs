/*
 * Holds one experiment cell's id, tag and upper and lower electrode weights for acquisition lists.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;

public record AcquisitionCell : IAcquisitionCell
{
    public Guid ExperimentCellId { get; init; }
    
    /// <summary>
    /// Starts as null even though declared non-nullable, so callers must assign it.
    /// </summary>
    public string CellTag { get; set; } = null!;
    
    public decimal UpperElectrodeWeight { get; set; }
    
    public decimal LowerElectrodeWeight { get; set; }
    
}
