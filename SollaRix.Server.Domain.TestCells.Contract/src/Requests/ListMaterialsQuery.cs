/*
 * Paged, searchable list query for material DTOs that can build the single-material query from an
 * id.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "Material")]
public record ListMaterialsQuery : IListQuery<MaterialDto>
{
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    /// <summary>
    /// Pages default to 20 items, and numbering starts at page zero.
    /// </summary>
    public int PageSize { get; set; } = 20;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetMaterialQuery() { MaterialId = id };
    }

    /// <summary>
    /// Returns true whatever the context holds; the patch overload behaves the same way.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
    public Guid GetIdForModel(MaterialDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
