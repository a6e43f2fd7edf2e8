/*
 * Defines an empty query for one subscribable DataCollectorState result.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors
{
    /// <summary>
    /// Files the query under the DataCollector entity name.
    /// </summary>
    [EntityInformation(Name = "DataCollector")]
    public class GetDataCollectorState : ISubscribableSingleQuery<DataCollectorState>
    {
    }
}
