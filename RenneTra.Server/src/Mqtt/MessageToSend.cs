namespace RenneTra.Server.Mqtt
{
    /// <summary>
    /// A message the server publishes itself, with QoS 2.
    /// </summary>
    public class MessageToSend
    {
        public string Topic { get; set; } = string.Empty;

        public byte[] Payload { get; set; } = Array.Empty<byte>();

        public string ContentType { get; set; } = string.Empty;

        /// <summary>
        /// Where the receiver should answer; left out of the message when empty.
        /// </summary>
        public string ResponseTopic { get; set; } = string.Empty;
    }
}
