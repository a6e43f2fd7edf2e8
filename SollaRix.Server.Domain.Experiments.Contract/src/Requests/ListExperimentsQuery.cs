/*
 * Requests a paged, searchable list of experiment DTOs and tells the query layer which changes
 * concern it and how to refetch one experiment by id.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Requests;

[EntityInformation(Name = "Experiment")]
public record ListExperimentsQuery : IListQuery<ExperimentDto>
{
    public IQuery CreateSingleQuery(Guid id) => new GetExperimentQuery()
    {
        ExperimentId = id
    };

    /// <summary>
    /// Experiment contexts count only with StatusFilter set and OnlyOpenExperiments exactly true,
    /// so null or false rejects them; other contexts always count.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => context switch
    {
        ExperimentQueryContext experimentContext => (experimentContext.StatusFilter && this.OnlyOpenExperiments == true) ? true : false,
        _ => true,
    };

    public Guid GetIdForModel(ExperimentDto model) => model.Id;

    /// <summary>
    /// Script execution progress patches are ignored.
    /// </summary>
    public bool IsInterestedIn(IPatch patch) => patch switch
    {
        ScriptExecutionProgressPatchDto => false,
        _ => true,
    };

    public bool? OnlyOpenExperiments { get; set; }
    public string? SearchString { get; set; }

    public int CurrentPage { get; set; } = 0;

    public int PageSize { get; set; } = 10;

    public string Filter { get; set; } = string.Empty;
}
