/*
 * Cell entry in an acquisition list. It holds the experiment cell id, fixed after init, its tag
 * and two electrode weights.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists
{
    public interface IAcquisitionCell
    {
        Guid ExperimentCellId { get; init; }
        string CellTag { get; set; }
        decimal UpperElectrodeWeight { get; set; }
        decimal LowerElectrodeWeight { get; set; }
    }
}
