/*
 * Paged, searchable list query for insulation sleeve DTOs that can turn a sleeve id into a
 * GetInsulationSleeveQuery for a single item.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "InsulationSleeve")]
public record ListInsulationSleeveQuery : IListQuery<InsulationSleeveDto>
{
    /// <summary>
    /// SearchString starts as null and stays that way until it is set.
    /// </summary>
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    public int PageSize { get; set; } = 20;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetInsulationSleeveQuery() { InsulationSleeveId = id };
    }

    /// <summary>
    /// This overload and the patch overload below accept every input without inspecting it.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
    public Guid GetIdForModel(InsulationSleeveDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
