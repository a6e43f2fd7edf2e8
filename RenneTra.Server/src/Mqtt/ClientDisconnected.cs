namespace RenneTra.Server.Mqtt
{
    /// <summary>
    /// A client's connection to the broker ended.
    /// </summary>
    public class ClientDisconnected
    {
        public string ClientId { get; set; } = string.Empty;
    }
}
