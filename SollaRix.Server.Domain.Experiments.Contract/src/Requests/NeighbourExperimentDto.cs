/*
 * Result of GetNeighbourExperimentIdQuery, holding the neighbouring experiment's id.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

public record NeighbourExperimentDto : IServerDto
{
    public Guid ExperimentId { get; set; }
}
