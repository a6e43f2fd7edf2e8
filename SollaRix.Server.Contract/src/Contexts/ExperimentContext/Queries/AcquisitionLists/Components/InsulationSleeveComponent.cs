namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents an insulation sleeve component with material details.
/// </summary>
public class InsulationSleeveComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the insulation sleeve component.
    /// </summary>
    public int Position => 5;

    /// <summary>
    ///     Name of the insulation sleeve component.
    /// </summary>
    public string ComponentName => "Insulation sleeve";

    /// <summary>
    ///     Description of the insulation sleeve component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the insulation sleeve component.
    /// </summary>
    public string MatchCode { get; set; }
}
