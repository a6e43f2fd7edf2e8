/*
 * Subscribable query for one data view by its ID, returning a DataViewDto.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

[EntityInformation(Name = "DataView")]
public record GetDataViewQuery : ISubscribableSingleQuery<DataViewDto> 
{
    public Guid DataViewId { get; set; }

    /// <summary>
    /// Accepts every query context, so any change notification reaches this subscription.
    /// </summary>
    public bool IsInterestedIn(IQueryContext context)
    {
        return true;
    }
}
