namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents an electrolyte component with material details.
/// </summary>
public class ElectrolyteComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the electrolyte component.
    /// </summary>
    public int Position => 4;

    /// <summary>
    ///     Name of the electrolyte component.
    /// </summary>
    public string ComponentName => "Electrolyte";

    /// <summary>
    ///     Description of the electrolyte component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the electrolyte component.
    /// </summary>
    public string MatchCode { get; set; }
}
