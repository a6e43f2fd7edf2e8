/*
 * Handles a SyncDevice message from a device connection by turning its controller type into a
 * ChangeTesterType command for the device aggregate and sending it straight to that command's
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Connections;
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.DriverMessages;
using SollaRix.Server.Contract.Extensions;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.ProcessManagers.DeviceConnectionHandlers
{
    public class SyncDeviceToDeviceHandler : IHandleDeviceEvent
    {
        private readonly IHandleCommand<ChangeTesterType> _changeDeviceTypeHandler;

        public SyncDeviceToDeviceHandler(IHandleCommand<ChangeTesterType> changeDeviceTypeHandler)
        {
            _changeDeviceTypeHandler = changeDeviceTypeHandler;
        }

        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(SyncDevice)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            // This handler lists only SyncDevice in Types; any other event reaching it would throw
            // InvalidCastException at this cast.
            var syncDevice = (SyncDevice)@event;
            var command = @event.ToCommand<ChangeTesterType>(this);

            command.AggregateId = syncDevice.DeviceId;
            // Assigned after ToCommand, so each message gets a fresh correlation id whatever
            // ToCommand set.
            command.CorrelationId = Guid.NewGuid();
            command.Type = ToDeviceType(syncDevice.Type);
            command.IgnoreConcurrency = true;

            await _changeDeviceTypeHandler.HandleAsync(command).ConfigureAwait(false);

            return DispatchResult.Default;
        }

        /// <summary>
        /// I16 and X map to the tester type of the same name; every other controller value becomes
        /// TesterType.Unknown rather than failing.
        /// </summary>
        private static TesterType ToDeviceType(ControllerType type)
        {
            return type switch
            {
                ControllerType.I16 => TesterType.I16,
                ControllerType.X => TesterType.X,
                _ => TesterType.Unknown
            };
        }
    }
}
