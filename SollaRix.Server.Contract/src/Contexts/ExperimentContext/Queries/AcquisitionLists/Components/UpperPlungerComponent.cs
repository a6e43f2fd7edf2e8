namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a upper plunger component with material details.
/// </summary>
public class UpperPlungerComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the upper plunger component.
    /// </summary>
    public int Position => 2;

    /// <summary>
    ///     Name of the upper plunger component.
    /// </summary>
    public string ComponentName => "Upper Plunger";

    /// <summary>
    ///     Description of the upper plunger component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the upper plunger component.
    /// </summary>
    public string MatchCode { get; set; }
}
