namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

/// <summary>
/// CellGroupName must be set at construction; Description may stay null.
/// </summary>
public record CreateOrUpdateExperimentWithFirstGroup
{
    /// <summary>
    /// Cell Group Name
    /// </summary>
    public required string CellGroupName { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    public string? Description { get; set; }

}
