/*
 * Defines a subscribable query asking for a new experiment name, optionally based on an existing
 * name, and the result record that carries the name back.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests
{
    /// <summary>
    /// Gets a new name for an experiment.
    /// </summary>
    [EntityInformation(Name = "Experiment")]
    public record GetExperimentNewOrDuplicateNameQuery : ISubscribableSingleQuery<GetExperimentNewOrDuplicateNameResult>
    {
        public string? OldExperimentName { get; init; }

        /// <summary>
        /// Returns true for every context, so this query treats any context as relevant.
        /// </summary>
        public bool IsInterestedIn(IQueryContext context) => true;

    }

    public record GetExperimentNewOrDuplicateNameResult(string Name) : IServerDto;
}
