using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;

/// <summary>
/// Read model for PickingList projection.
/// </summary>
public class PickingList : ResponseBase
{
    /// <summary>
    /// Components of PickingList.
    /// </summary>
    public IList<IPickingListComponent> Components { get; set; } = new List<IPickingListComponent>();

    /// <summary>
    /// Constructor for PickingList.
    /// </summary>
    public PickingList(Guid responseId, long versionNumber, Guid experimentId, string experimentName) :
        base(responseId, versionNumber)
    {
        // Components is initialised where it is declared, so it is never null after construction
        // even before any component is added.
        ExperimentName = experimentName;
        // CellGroupName and NumberOfCells are not constructor arguments; they start as null and 0.
        ExperimentId = experimentId;
    }

    /// <summary>
    /// Experiment id of PickingList.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// Experiment name of PickingList.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    /// Cell group name of PickingList.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    /// Number of cells.
    /// </summary>
    public int NumberOfCells { get; set; }

    /// <summary>
    /// Constantvalue for cell type.
    /// </summary>
    public string CellType
    {
        // Always returns the same fixed value whatever the experiment holds, and it has no setter,
        // so it cannot be overwritten.
        get { return "Pat-Cell"; }
    }
}
