/*
 * Base shape of a device event: event and correlation ids, creation time, owning device and an
 * unsigned position, all settable.
 */
using System;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IDeviceEvent
    {
        Guid EventId { get; set; }
        Guid CorrelationId { get; set; }
        DateTimeOffset Created { get; set; }
        Guid DeviceId { get; set; }
        ulong Position { get; set; }
    }
}
