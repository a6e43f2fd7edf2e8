using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AvailableTestCells;

/// <summary>
///     Query result containing cell information.
/// </summary>
public class AvailableTestCell : ResponseBase
{
    /// <summary>
    ///     Query result containing cell information.
    /// </summary>
    public AvailableTestCell(Guid responseId, long versionNumber, string cellTag, Guid availableInExperimentId,
        Guid availableInCellGroupId, string availableInExperimentName, string availableInCellGroupName, string hash) :
        base(
            responseId, versionNumber)
    {
        // Values are stored exactly as given. Empty Guids or null names are accepted, so a cell
        // that is not available in any experiment or group can only be told apart by what the
        // caller passes.
        CellTag = cellTag;
        AvailableInExperimentId = availableInExperimentId;
        AvailableInCellGroupId = availableInCellGroupId;
        AvailableInExperimentName = availableInExperimentName;
        AvailableInCellGroupName = availableInCellGroupName;
        // Hash is kept as an opaque string and is not checked or computed in this class.
        Hash = hash;
    }

    /// <summary>
    ///     Assigned cell tag.
    /// </summary>
    public string CellTag { get; set; }

    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid AvailableInExperimentId { get; set; }

    /// <summary>
    ///     Cell group ID.
    /// </summary>
    public Guid AvailableInCellGroupId { get; set; }

    /// <summary>
    ///     Experiment name.
    /// </summary>
    public string AvailableInExperimentName { get; set; }

    /// <summary>
    ///     Cell group name.
    /// </summary>
    public string AvailableInCellGroupName { get; set; }

    /// <summary>
    ///     Hash
    /// </summary>
    public string Hash { get; set; }
}

/// <summary>
///     Query for control of available test cells by ids.
/// </summary>
public class GetAvailableTestCellsByIdsQuery : GetFilteredQuery
{
    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Cell group ID.
    /// </summary>
    public Guid CellGroupId { get; set; }
}
