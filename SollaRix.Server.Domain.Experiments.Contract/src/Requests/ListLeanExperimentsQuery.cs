/*
 * Requests a paged, searchable list of lean experiment DTOs; single items are refetched by id
 * through GetLeanExperimentQuery.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public record ListLeanExperimentsQuery : IListQuery<LeanExperimentDto>
{
    public IQuery CreateSingleQuery(Guid id) => new GetLeanExperimentQuery()
    {
        ExperimentId = id
    };

    public bool IsInterestedIn(IQueryContext context) => true;

    public Guid GetIdForModel(LeanExperimentDto model) => model.Id;
    /// <summary>
    /// Every patch is declined here, unlike ListExperimentsQuery, which declines only script
    /// execution progress patches.
    /// </summary>
    public bool IsInterestedIn(IPatch patch) => false;

    public string? SearchString { get; set; }

    public int CurrentPage { get; set; } = 0;

    public int PageSize { get; set; } = 10;
}
