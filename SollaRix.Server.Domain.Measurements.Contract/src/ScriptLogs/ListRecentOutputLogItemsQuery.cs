/*
 * Lists log lines of a script execution, carrying search text, severities, paging and sorting, and
 * matches only output contexts of the log.txt file.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.ScriptLogs;

[EntityInformation(Name = "ScriptExecutionOutput")]
public class ListRecentOutputLogItemsQuery : IListQuery<OutputLogLine>,
    ISortedQuery<ListRecentOutputLogItemsQuerySortFields>
{
    /// <summary>
    /// Nullable: when null, IsInterestedIn matches only contexts whose execution id is also null.
    /// </summary>
    public Guid? ScriptExecutionId { get; init; }
    public string SearchString { get; set; } = string.Empty;
    public LogSeverity[]? Severities { get; set; }


    public bool IsInterestedIn(IQueryContext context)
    {
        // The file name is fixed to "log.txt" here, while ListRecentOutputItemsQuery takes it from
        // its FileName property.
        return context is OutputQueryContext i &&
               i.ScriptExecutionId == ScriptExecutionId &&
               i.FileName == "log.txt";
    }
    public Guid GetIdForModel(OutputLogLine model) => model.Id;
    public bool IsInterestedIn(IPatch patch) => true;
    public IQuery CreateSingleQuery(Guid id) => new GetOutputLogItemQuery
    {
        LogItemId = id
    };
    public Page? Page { get; set; } = null;
    public SortOrder<ListRecentOutputLogItemsQuerySortFields>[]? SortBy { get; set; } = null;
}
