/*
 * Adds two things to the state-change stream kept by StateBase: a stream of message-received flags
 * and an initialization flag. Both streams are fixed at construction, while IsInitialized stays
 * settable afterwards.
 */
using System;
using NorraVio.Infrastructure;

namespace NorraVio.Device.Connections.Usb.HardwareCommunication
{
    public class HardwareCommunicationState : StateBase<HardwareCommunicationStates>
    {
        public HardwareCommunicationState(
            IObservable<HardwareCommunicationStates> changes,
            IObservable<bool> messageReceived,
            bool isInitialized)
            : base(changes)
        {
            MessageReceived = messageReceived;
            IsInitialized = isInitialized;
        }

        public IObservable<bool> MessageReceived { get; }
        /// <summary>
        /// Only the constructor value sets it at first; it has a public setter so it can change
        /// after creation.
        /// </summary>
        public bool IsInitialized { get; set; }
    }
}
