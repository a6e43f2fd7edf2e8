/*
 * Requests experiment DTOs for a fixed set of ids, accepting every query context and every patch;
 * single items are refetched through GetExperimentQuery.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public record ListSpecificExperimentsQuery : IListQuery<ExperimentDto>
{
    /// <summary>
    /// Required, so callers must set it when creating the query.
    /// </summary>
    public required Guid[] ExperimentIds { get; set; }

    public IQuery CreateSingleQuery(Guid id) => new GetExperimentQuery()
    {
        ExperimentId = id
    };

    public bool IsInterestedIn(IQueryContext context) => true;

    public Guid GetIdForModel(ExperimentDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;

    public string Filter { get; set; } = string.Empty;
}
