/*
 * Reads back and stores the last processed position for the read model type TReadModel, as a long
 * plus a Guid.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IAggregatePositionRepository<TReadModel>
{
   PositionSavePoint GetLastPosition();
   Task SetLastPositionAsync(long value, Guid processedId);
}
