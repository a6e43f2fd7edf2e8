/*
 * Lists the output lines of one file of one script execution, with optional paging and sorting,
 * and tells a subscription which contexts and patches concern it and how to fetch one changed
 * line.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

[EntityInformation(Name = "ScriptExecutionOutput")]
public class ListRecentOutputItemsQuery : IListQuery<OutputLine>,
    ISortedQuery<ListRecentOutputItemsQuerySortFields>
{
    public required Guid ScriptExecutionId { get; init; }
    public required string FileName { get; init; }


    public bool IsInterestedIn(IQueryContext context)
    {
        // Matches only contexts for this execution whose file is the one named by the FileName property.
        return context is OutputQueryContext i &&
               i.ScriptExecutionId == ScriptExecutionId &&
               i.FileName == FileName;
    }
    public Guid GetIdForModel(OutputLine model) => model.Id;
    /// <summary>
    /// Accepts every patch, whatever its content.
    /// </summary>
    public bool IsInterestedIn(IPatch patch) => true;
    /// <summary>
    /// Builds the single-item query for an id; it is a GetOutputLogItemQuery, whose model is
    /// OutputLogLine rather than OutputLine.
    /// </summary>
    public IQuery CreateSingleQuery(Guid id) => new GetOutputLogItemQuery
    {
        LogItemId = id
    };
    public Page? Page { get; set; } = null;
    public SortOrder<ListRecentOutputItemsQuerySortFields>[]? SortBy { get; set; } = null;
}
