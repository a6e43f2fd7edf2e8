using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;

/// <summary>
///     Query result containing acquisition information.
/// </summary>
public class AcquisitionList : ResponseBase
{
    /// <summary>
    ///     Query result containing acquisition information.
    /// </summary>
    public AcquisitionList(Guid responseId, long versionNumber, Guid experimentId, string experimentName) : base(
        responseId, versionNumber)
    {
        // Components and AcquisitionCells start as empty lists rather than null, so callers can
        // add to them directly. CellGroupName and NumberOfCells are not set by the constructor and
        // default to null and 0.
        ExperimentId = experimentId;
        ExperimentName = experimentName;
    }


    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Experiment name.
    /// </summary>
    public string ExperimentName { get; set; }

    /// <summary>
    ///     Acquisition list grid components.
    /// </summary>
    public IList<IAcquisitionListComponent> Components { get; set; } = new List<IAcquisitionListComponent>();

    /// <summary>
    ///     AcquisitionList grid containing cell informations.
    /// </summary>
    public IList<IAcquisitionCell> AcquisitionCells { get; set; } = new List<IAcquisitionCell>();

    /// <summary>
    ///     Cell group name.
    /// </summary>
    public string CellGroupName { get; set; }

    /// <summary>
    ///     Number of cells in cell group.
    /// </summary>
    public int NumberOfCells { get; set; }
}

/// <summary>
///     Query result containing experiment information.
/// </summary>
public class AcquisitionListExperiments : ResponseBase
{
    /// <summary>
    ///     Query result containing acquisition information.
    /// </summary>
    public AcquisitionListExperiments(Guid responseId, long versionNumber, Guid experimentId,
        string experimentName) : base(
        responseId, versionNumber)
    {
        // This constructor has the same signature as the one in AcquisitionList but builds a
        // lighter result. It carries only the experiment id and name, with no components or cells.
        ExperimentId = experimentId;
        ExperimentName = experimentName;
    }

    /// <summary>
    ///     Experiment ID.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    ///     Experiment name.
    /// </summary>
    public string ExperimentName { get; set; }
}
