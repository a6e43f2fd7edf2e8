/*
 * Describes a paged list query for compatible test cells, narrowed by a text filter, optional main
 * and PAT cell types and an optional experiment and cell group pair; each result id feeds a single
 * compatible-cell query.
 */
using System;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Domain.TestCells.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.TestCells.Contract.Requests;

public record CompatibleCellExperimentReference
{
    public required Guid ExperimentId { get; set; }
    public required Guid CellGroupId { get; set; }
}

[EntityInformation(Name = "TestCell")]
public record ListCompatibleCellQuery : IListQuery<CompatibleTestCellDto>, IPagedQuery
{
    public string Filter { get; set; } = String.Empty;

    public CompatibleCellExperimentReference? Exception { get; init; }
    public TestCellMainType? TestCellMainType { get; init; }
    public TestCellPatCellType? PatCellType { get; init; }

    /// <summary>
    /// Starts as null despite its non-nullable type; null! only silences the warning.
    /// </summary>
    public Page Page { get; set; } = null!;

    //Creates the single item query for the list query
    public IQuery CreateSingleQuery(Guid id) =>
        new GetCompatibleTestCellQuery
        {
            TestCellId = id
        };

    public bool IsInterestedIn(IQueryContext context) => true;

    //Returns the id for the result dto
    public Guid GetIdForModel(CompatibleTestCellDto model) => model.Id;

    public bool IsInterestedIn(IPatch patch) => true;

    /// <summary>
    /// Only Filter and the two type filters feed the hash, while Exception and Page do not; a
    /// missing type hashes as 739 or 397, so no main type gives Combine(Filter, 739, …).
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Filter, TestCellMainType.HasValue ? TestCellMainType.Value.GetHashCode() : 739, PatCellType.HasValue ? PatCellType.Value.GetHashCode() : 397);
}
