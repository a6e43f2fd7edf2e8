namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Configuration of temperature controller operation.
    /// </summary>
    public class TemperatureControllerScriptSettings
    {
        /// <summary>
        /// Minimum temperature achievable by this temperature controller
        /// </summary>
        public required double MinTemperature { get; set; }

        /// <summary>
        /// Maximum temperature achievable by this temperature controller.
        /// </summary>
        public required double MaxTemperature { get; set; }

        /// <summary>
        /// If temperature controller has a lower limit on values that can be set, this value represents that distinct limit.
        /// </summary>
        public double? MinSpecifiedTemperature { get; set; }

        /// <summary>
        /// If temperature controller has an upper limit on values that can be set, this value represents that distinct limit.
        /// </summary>
        public double? MaxSpecifiedTemperature { get; set; }
    }
}
