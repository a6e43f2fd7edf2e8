namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Connection to a temperature controller over the network
    /// </summary>
    public record NetworkTemperatureControllerConnection : ITemperatureControllerConnection
    {
        /// <summary>
        /// Connection string that contains the addresses and metadata on how to access this specific temperature controller instance.
        /// </summary>
        public required string ConnectionString { get; set; }
    }
}
