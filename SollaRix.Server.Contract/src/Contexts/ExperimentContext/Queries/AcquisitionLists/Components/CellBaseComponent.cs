namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a cell base component with material details.
/// </summary>
public class CellBaseComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the cell base component.
    /// </summary>
    public int Position => 8;

    /// <summary>
    ///     Name of the cell base component.
    /// </summary>
    public string ComponentName => "Cell Base";

    /// <summary>
    ///     Description of the cell base component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the cell base component.
    /// </summary>
    public string MatchCode { get; set; }
}
