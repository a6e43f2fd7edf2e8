namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a upper electrode component with material details.
/// </summary>
public class UpperElectrodeComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the upper electrode component.
    /// </summary>
    public int Position => 3;

    /// <summary>
    ///     Name of the upper electrode component.
    /// </summary>
    public string ComponentName => "Upper electrode";

    /// <summary>
    ///     Description of the upper electrode component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the upper electrode component.
    /// </summary>
    public string MatchCode { get; set; }
}
