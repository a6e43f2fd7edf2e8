namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists.Components;

/// <summary>
///     Represents a sealing ring component with material details.
/// </summary>
public class SealingRingComponent : IAcquisitionListComponent
{
    /// <summary>
    ///     Position of the sealing ring component.
    /// </summary>
    public int Position => 1;

    /// <summary>
    ///     Name of the sealing ring component.
    /// </summary>
    public string ComponentName => "Sealing Ring";

    /// <summary>
    ///     Description of the sealing ring component.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    ///     Match code of the sealing ring component.
    /// </summary>
    public string MatchCode { get; set; }
}
