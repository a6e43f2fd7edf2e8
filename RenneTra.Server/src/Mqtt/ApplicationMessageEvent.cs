/*
 * Wraps a publish the broker intercepted. The client id, topic, content type and payload are
 * copied into settable properties, and the intercept arguments are kept so that the two verdict
 * methods can write the acknowledgement's reason code back. An instance built with the
 * parameterless constructor holds no arguments, so both verdicts do nothing.
 */
namespace RenneTra.Server.Mqtt
{
    using System.Buffers;
    using MQTTnet.Protocol;
    using MQTTnet.Server;

    /// <summary>
    /// A message a client published to the broker, as the server's handlers see it. Its verdict
    /// (MessageHandledSuccessful / MessageHandledUnSuccessful) becomes the reason code of the
    /// broker's acknowledgement.
    /// </summary>

    public class ApplicationMessageEvent
    {
        /// <summary>
        /// Null when the parameterless constructor was used; both verdict methods check this before
        /// touching Response.
        /// </summary>
        private readonly InterceptingPublishEventArgs
            _message;

        public string ClientId { get; set; } = string.Empty;

        public string Topic { get; set; } = string.Empty;

        public string ContentType { get; set; } = string.Empty;

        public byte[] Payload { get; set; } = Array.Empty<byte>();

        public ApplicationMessageEvent()
        {
        }

        public ApplicationMessageEvent(
            InterceptingPublishEventArgs message)
        {
            _message = message;
            this.ClientId = _message.ClientId;
            this.Topic = _message.ApplicationMessage.Topic;
            // A publish without a content type yields an empty string here, so ContentType is
            // never null after this constructor.
            this.ContentType = _message.ApplicationMessage.ContentType ?? string.Empty;
            // The payload sequence is turned into a flat array, so handlers can use it after the
            // intercept returns.
            this.Payload = _message.ApplicationMessage.Payload.ToArray();

        }

        public void MessageHandledSuccessful()
        {
            if (_message == null)
            {
                return;
            }

            _message.Response.ReasonCode = MqttPubAckReasonCode.Success;
        }

        public void MessageHandledUnSuccessful()
        {
            if (_message == null)
            {
                return;
            }

            _message.Response.ReasonCode = MqttPubAckReasonCode.ImplementationSpecificError;
        }
    }
}
