/*
 * Paged, searchable list query for lower plunger DTOs that can turn a plunger id into a
 * single-item GetLowerPlungerQuery.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "LowerPlunger")]
public record ListLowerPlungersQuery : IListQuery<LowerPlungerDto>
{
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    /// <summary>
    /// The default page size is 20, and CurrentPage defaults to zero.
    /// </summary>
    public int PageSize { get; set; } = 20;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetLowerPlungerQuery() { LowerPlungerId = id };
    }

    public bool IsInterestedIn(IQueryContext context) => true;
    /// <summary>
    /// Each DTO's Id is the same value that CreateSingleQuery expects for LowerPlungerId.
    /// </summary>
    public Guid GetIdForModel(LowerPlungerDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
