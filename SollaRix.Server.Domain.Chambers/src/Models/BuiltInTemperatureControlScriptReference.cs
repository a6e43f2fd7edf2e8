namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Reference to a solution specific temperature control driver.
    /// </summary>
    public record BuiltInTemperatureControlScriptReference : ITemperatureControlScriptReference
    {
        /// <inheritdoc />
        public required TemperatureControllerType TemperatureControllerType { get; set; }
    }
}
