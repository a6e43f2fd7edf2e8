using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;

/// <summary>
/// Read model for PickingListExperiments projection.
/// </summary>
public class PickingListExperiments : ResponseBase
{
    /// <summary>
    /// Constructor for PickingListExperiments.
    /// </summary>
    public PickingListExperiments(Guid responseId, long versionNumber, Guid experimentId, string experimentName) :
        base(responseId, versionNumber)
    {
        // This is a lighter read model that carries only the experiment id and name.
        ExperimentId = experimentId;
        ExperimentName = experimentName;
    }

    /// <summary>
    /// Experiment id of PickingListExperiments.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// Experiment name of PickingListExperiments.
    /// </summary>
    public string ExperimentName { get; set; }
}
