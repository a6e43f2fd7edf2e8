/*
 * List query for one script execution's data views, filtered by context. Each item is fetched with
 * GetDataViewQuery and keyed by DataViewDto.Id.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

[EntityInformation(Name = "DataView")]
public record ListDataViewsQuery : IListQuery<DataViewDto>
{
    public required Guid ScriptExecutionId { get; init; }

    public IQuery CreateSingleQuery(Guid id)
    {
        return new GetDataViewQuery() { DataViewId = id };
    }

    public bool IsInterestedIn(IQueryContext context)
    {
        // Only a DataViewQueryContext for another script execution is rejected. For example,
        // context ID A against query ID B gives false, and other context types give true.
        if (context is DataViewQueryContext c)
        {
            return c.ScriptExecutionId == ScriptExecutionId;
        }

        return true;
    }

    public Guid GetIdForModel(DataViewDto model)
    {
        return model.Id;
    }

    /// <summary>
    /// Every patch is accepted without inspection.
    /// </summary>
    public bool IsInterestedIn(IPatch patch)
    {
        return true;
    }

    public string Filter { get; set; } = string.Empty;
}
