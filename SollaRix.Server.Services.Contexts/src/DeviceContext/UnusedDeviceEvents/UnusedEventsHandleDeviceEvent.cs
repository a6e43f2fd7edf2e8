/*
 * Accepts three device event types and does nothing with them, returning the default dispatch
 * result at once.
 */
using SollaRix.Server.Contract.Connections.Query;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages;
using SollaRix.Server.Contract.Connections.Query.DeviceInterface.ControllerMessages.Payloads;

namespace SollaRix.Server.Services.Contexts.DeviceContext.UnusedDeviceEvents
{
    public class UnusedEventsHandleDeviceEvent : IHandleDeviceEvent
    {
        public IEnumerable<Type> Types => new List<Type>
        {
            typeof(ServerConnected),
            typeof(HeaderPayloadMessage<ScriptMemoryAllocatedPayload>),
            typeof(HeaderPayloadMessage<ScriptReceivedPayload>)
        };

        /// <summary>
        /// The event content is never read; the task is already completed.
        /// </summary>
        public Task<DispatchResult> HandleAsync(IDeviceEvent @event)
        {
            return Task.FromResult(DispatchResult.Default);
        }
    }
}
