using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    /// <summary>
    /// Gets a new name for an experiment data view.
    /// </summary>
    [EntityInformation(Name = "Experiment")]
    public record GetExperimentDataViewNewNameQuery 
        : ISubscribableSingleQuery<GetExperimentDataViewNewNameResult>
    {
        public required Guid ExperimentId { get; set; }

        /// <summary>
        /// Returns true for any context, so this subscription reacts to changes in every
        /// experiment, not just ExperimentId.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;

    }

    public record GetExperimentDataViewNewNameResult(string Name) : IServerDto;
}
