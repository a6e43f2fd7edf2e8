/*
 * Stores, reads and resets save points keyed by StreamPositionPrimaryKey. GetLastPosition uses -1
 * for startMeasurementVersionNumber when the caller passes none.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IStreamPositionRepository
{
    PositionSavePoint GetLastPosition(StreamPositionPrimaryKey key, long startMeasurementVersionNumber = -1);
    Task SetLastPositionAsync(StreamPositionPrimaryKey key, PositionSavePoint savePoint);
    Task ResetPositionAsync(StreamPositionPrimaryKey key);
}
