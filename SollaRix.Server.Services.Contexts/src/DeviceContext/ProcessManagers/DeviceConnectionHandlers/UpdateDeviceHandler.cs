/*
 * Turns a controller's update-finished device event into a FinishDeviceUpdateUpgrade command for
 * the device aggregate, passing on whether the update succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers
{
    public class UpdateDeviceHandler : IHandleDeviceEvent
    {
        private readonly IHandleCommand<FinishDeviceUpdateUpgrade> _updatedHandler;

        public UpdateDeviceHandler(IHandleCommand<FinishDeviceUpdateUpgrade> updatedHandler)
        {
            _updatedHandler = updatedHandler;
        }

        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(ControllerUpdatedDeviceEvent)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            // Cast without a check; only ControllerUpdatedDeviceEvent is listed in Types, and any
            // other event would throw InvalidCastException.
            var data = (ControllerUpdatedDeviceEvent)@event;
            // Built directly rather than through ToCommand, so only these four fields are set,
            // with a new correlation id each time and IgnoreConcurrency on.
            var command = new FinishDeviceUpdateUpgrade
            {
                AggregateId = data.DeviceId,
                CorrelationId = Guid.NewGuid(),
                Successful = data.Successful,
                IgnoreConcurrency = true
            };
            await _updatedHandler.HandleAsync(command).ConfigureAwait(false);
            return DispatchResult.Default;
        }
    }
}
