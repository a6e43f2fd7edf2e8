using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Metadata about a temperature controller in the system.
    /// </summary>
    public record TemperatureController : BaseEntity
    {
        /// <summary>
        /// Name of the chamber
        /// </summary>
        public required string Name { get; set; }

        /// <summary>
        /// Description of the chamber
        /// </summary>
        public required string Description { get; set; }

        /// <summary>
        /// The temperature control script to use to operate this temperature controller.
        /// </summary>
        public required ITemperatureControlScriptReference TemperatureControlScript { get; set; }

        /// <summary>
        /// Configuration for how to connect to this temperature controller.
        /// </summary>
        public required ITemperatureControllerConnection Connection { get; set; }
    }
}
