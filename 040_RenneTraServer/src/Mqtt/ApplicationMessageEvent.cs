namespace RenneTra.Server.Mqtt
{
    using MQTTnet;

    public class ApplicationMessageEvent
    {
        private readonly MqttApplicationMessageReceivedEventArgs
            _message;

        public string ClientId { get; set; } = string.Empty;

        public string Topic { get; set; } = string.Empty;

        public string ContentType { get; set; } = string.Empty;

        public byte[] Payload { get; set; } = Array.Empty<byte>();

        public ApplicationMessageEvent()
        {
        }

        public ApplicationMessageEvent(
            MqttApplicationMessageReceivedEventArgs message)
        {
            _message = message;
            this.ClientId = _message.ClientId;
            this.Topic = _message.ApplicationMessage.Topic;
            this.ContentType = _message.ApplicationMessage.ContentType;
            this.Payload = _message.ApplicationMessage.Payload;

        }

        public void MessageHandledSuccessful()
        {
            if (_message == null)
            {
                return;
            }

            _message.IsHandled = true;
            _message.ReasonCode = MqttApplicationMessageReceivedReasonCode.Success;
        }

        public void MessageHandledUnSuccessful()
        {
            if (_message == null)
            {
                return;
            }

            _message.IsHandled = true;
            _message.ReasonCode = MqttApplicationMessageReceivedReasonCode.ImplementationSpecificError;
        }
    }
}
