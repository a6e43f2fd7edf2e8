/*
 * Event handler that lists the event Types it accepts and handles one event, returning a
 * DispatchResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Connections.Query
{
    public interface IHandleDeviceEvent
    {
        IEnumerable<Type> Types { get; }
        Task<DispatchResult> HandleAsync(IDeviceEvent @event);
    }
}
