/*
 * Paged, searchable list query for test cell DTOs that can build the single-cell query from a test
 * cell id.
 */
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;
namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

[EntityInformation(Name = "TestCell")]
public record ListTestCellQuery : IListQuery<TestCellDto>
{
    public string SearchString { get; set; } = null!;
    public int CurrentPage { get; set; } = default(int);
    /// <summary>
    /// Unlike the other list queries, which default to 20, this one defaults to 10 items per page.
    /// </summary>
    public int PageSize { get; set; } = 10;

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetTestCellQuery() { TestCellId = id };
    }

    /// <summary>
    /// Both IsInterestedIn overloads answer true for any context or patch.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context) => true;
    public Guid GetIdForModel(TestCellDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;
}
