/*
 * Event with no data of its own, recording that a device was deleted.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Events
{
    public class DeviceDeleted : EventBase
    {
    }
}
