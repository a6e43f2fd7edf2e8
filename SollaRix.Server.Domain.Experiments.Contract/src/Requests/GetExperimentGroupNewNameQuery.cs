using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    /// <summary>
    /// Gets a new name for an experiment cell group.
    /// </summary>
    [EntityInformation(Name = "Experiment")]
    public record GetExperimentGroupNewNameQuery : ISubscribableSingleQuery<GetExperimentGroupNewNameResult>
    {
        public Guid? ExperimentId { get; set; }

        /// <summary>
        /// Accepts every context and ignores ExperimentId, which may also be null here.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;

    }

    public record GetExperimentGroupNewNameResult(string Name) : IServerDto;
}
