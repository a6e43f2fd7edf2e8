/*
 * Declares how to build an EntityListEvent for an entity type and query, either from previously
 * published ids or from one updated entity.
 */
using SollaRix.Server.Contract.Notifications.Events;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Contract.Notifications;

public interface IGenericEntityService
{
    Task<EntityListEvent> HandleCompleteListAsync(string entityType, IQuery query, 
        ICollection<Guid> lastPublishedIds, CancellationToken cancellationToken);
    
    Task<EntityListEvent> HandleUpdatedEntityAsync(string entityType, IQuery query,
        Guid entityIdOfUpdatedItem, CancellationToken cancellationToken);
}
