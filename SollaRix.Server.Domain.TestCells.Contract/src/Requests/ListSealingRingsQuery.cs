/*
 * Paged, searchable list query for sealing ring DTOs that can build a GetSealingRingQuery for any
 * one ring id.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "SealingRing")]
public record ListSealingRingsQuery : IListQuery<SealingRingDto>
{
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    /// <summary>
    /// Pages default to 20 entries, starting from CurrentPage zero.
    /// </summary>
    public int PageSize { get; set; } = 20;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetSealingRingQuery() { SealingRingId = id };
    }

    public bool IsInterestedIn(IQueryContext context) => true;
    /// <summary>
    /// Reads the DTO's Id, which CreateSingleQuery uses as SealingRingId to fetch that ring alone.
    /// </summary>
    public Guid GetIdForModel(SealingRingDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
