namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a lower electrode component with material details.
/// </summary>
public class LowerElectrodeComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the lower electrode component.
    /// </summary>
    public int Position => 6;

    /// <summary>
    ///     Name of the lower electrode component.
    /// </summary>
    public string ComponentName => "Lower Electrode";

    /// <summary>
    ///     Description of the lower electrode component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the lower electrode component.
    /// </summary>
    public string MatchCode { get; set; }
}
