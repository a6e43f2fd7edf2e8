namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Reference to a temperature controller driver managed by temperature controller drivers.
    /// </summary>
    public record TemperatureControlScriptReference : ITemperatureControlScriptReference
    {
        /// <summary>
        /// Unique identifier of the script responsible for temperature control operations.
        /// </summary>
        public required Guid TemperatureControlScriptId { get; set; }

        /// <summary>
        /// Name of the script responsible for temperature control operations.
        /// </summary>
        public required string TemperatureControlScriptName { get; set; }
    }
}
