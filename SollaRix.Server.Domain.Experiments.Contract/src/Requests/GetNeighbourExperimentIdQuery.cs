using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public record GetNeighbourExperimentIdQuery : ISubscribableSingleQuery<NeighbourExperimentDto>
{
    /// <summary>
    /// Every query context is accepted, so any context change re-runs this query.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;

    /// <summary>
    /// The experiment whose neighbour is looked up.
    /// </summary>
    public Guid ExperimentId { get; set; }

    /// <summary>
    /// Will check if there are executions regardless of if they are open or not
    /// </summary>
    public bool WithExecutions { get; set; }

    /// <summary>
    /// Fetch only the next experiment, or search for previous.
    /// </summary>
    public bool NextInOrder { get; set; }
}
