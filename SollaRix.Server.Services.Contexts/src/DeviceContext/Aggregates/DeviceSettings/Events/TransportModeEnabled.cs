/*
 * Event that adds no data to EventBase and records that transport mode was enabled.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Events
{
    public class TransportModeEnabled : EventBase
    {
    }
}
