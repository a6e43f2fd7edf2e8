/*
 * Accepts PgStatChanged controller messages and does nothing further with them. HandleAsync only
 * casts the event, so a wrong type throws InvalidCastException, and it returns a completed task
 * holding default(DispatchResult).
 */
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers;

public class DevicePgStatHandler : IHandleDeviceEvent {

    public IEnumerable<Type> Types => new List<Type>
                                          { typeof(HeaderPayloadMessage<PgStatChangedPayload>) };

    public Task<DispatchResult> HandleAsync(IDeviceEvent @event) {
        // The discarded cast serves only as a type check; no field of the payload is read.
        _ = (HeaderPayloadMessage<PgStatChangedPayload>) @event;

        return Task.FromResult<DispatchResult>(default);
    }
}
