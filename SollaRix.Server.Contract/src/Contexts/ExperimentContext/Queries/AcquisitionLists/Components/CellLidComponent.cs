namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a cell lid component with material details.
/// </summary>
public class CellLidComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the cell lid component.
    /// </summary>
    public int Position => 0;

    /// <summary>
    ///     Name of the cell lid component.
    /// </summary>
    public string ComponentName => "Cell lid";

    /// <summary>
    ///     Description of the cell lid component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the cell lid component.
    /// </summary>
    public string MatchCode { get; set; }
}
