/*
 * Keeps positions per string name as an unsigned version number with a Guid. ResetAsync returns
 * the save point that results.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Contract.Infrastructure.Subscriptions;

public interface IDevicePositionRepository
{
    Task<DevicePositionSavePoint> ResetAsync(string name);
    Task DeleteAsync(string startWith);
    DevicePositionSavePoint GetLastPosition(string name);
    Task SetLastPositionAsync(string name, ulong versionNumber, Guid processedId);
}
