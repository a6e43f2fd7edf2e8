/*
 * Turns a controller-updated device event into a NotifyControllerUpdated command, copying its
 * success flag and device id, and awaits the injected command handler with it. Any other event
 * passed in is ignored, and the default dispatch result is returned either way.
 */
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Sagas.UpdateDevices
{
    using Commands;

    public class UpdateDeviceHandler : IHandleDeviceEvent
    {
        private readonly IHandleCommand<NotifyControllerUpdated> _synchronizeChannelHandler;

        public UpdateDeviceHandler(IHandleCommand<NotifyControllerUpdated> synchronizeChannelHandler)
        {
            _synchronizeChannelHandler = synchronizeChannelHandler;
        }

        /// <summary>
        /// Lists the one event type this handler accepts; a new list is built on each read.
        /// </summary>
        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(ControllerUpdatedDeviceEvent)
        };

        public async Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            if (@event is ControllerUpdatedDeviceEvent controllerUpdated)
            {
                await _synchronizeChannelHandler.HandleAsync(new NotifyControllerUpdated
                {
                    Successful = controllerUpdated.Successful,
                    DeviceId = controllerUpdated.DeviceId
                }).ConfigureAwait(false);
            }

            // Returned after the command handler completes; an exception from that handler
            // propagates instead.
            return DispatchResult.Default;
        }
    }
}
