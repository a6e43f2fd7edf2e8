namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a lower plunger component with material details.
/// </summary>
public class LowerPlungerComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the lower plunger component.
    /// </summary>
    public int Position => 7;

    /// <summary>
    ///     Name of the lower plunger component.
    /// </summary>
    public string ComponentName => "Lower Plunger";

    /// <summary>
    ///     Description of the lower plunger component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the lower plunger component.
    /// </summary>
    public string MatchCode { get; set; }
}
