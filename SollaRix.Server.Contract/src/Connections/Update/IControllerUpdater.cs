/*
 * Updates a device to a given version and exposes IsPasswordValidAsync; both return bool tasks.
 */
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Connections.Update
{
    public interface IControllerUpdater
    {
        Task<bool> UpdateDeviceAsync(System.Version version);
        Task<bool> IsPasswordValidAsync();
    }
}
