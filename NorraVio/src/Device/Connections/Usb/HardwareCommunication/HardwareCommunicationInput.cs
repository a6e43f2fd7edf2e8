/*
 * Carries the settings for one HardwareCommunication: the connection id and message handler fixed
 * at construction, plus a cycle wait value that can be changed later.
 */
using NorraVio.Infrastructure;
using NorraVio.Infrastructure.Pipeline;

namespace NorraVio.Device.Connections.Usb.HardwareCommunication
{
    public class HardwareCommunicationInput
    {
        public HardwareCommunicationInput(
            ConnectionId connectionId,
            IHandleMessage handler)
        {
            ConnectionId = connectionId;
            Handler = handler;
        }

        public ConnectionId ConnectionId { get; }
        public IHandleMessage Handler { get; }


        /// <summary>
        /// Defaults to 10 and, unlike the other two values, can still be set after the object is
        /// built.
        /// </summary>
        public int ProcessCycleWait { get; set; } = 10;
    }
}
