/*
 * Paged, searchable list query for electrolyte DTOs that can also build the matching single-item
 * query from an electrolyte id.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "Electrolyte")]
public record ListElectrolytesQuery : IListQuery<ElectrolyteDto>
{
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    /// <summary>
    /// Pages hold 20 items unless set otherwise, and CurrentPage starts at zero.
    /// </summary>
    public int PageSize { get; set; } = 20;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetElectrolyteQuery() { ElectrolyteId = id };
    }

    /// <summary>
    /// Both IsInterestedIn overloads return true for every query context and every patch.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
    public Guid GetIdForModel(ElectrolyteDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
