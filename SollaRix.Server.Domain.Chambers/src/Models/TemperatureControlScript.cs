using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Definition of a temperature controller driver in Lua.
    /// </summary>
    public record TemperatureControlScript : BaseEntity
    {
        /// <summary>
        /// Name of the driver
        /// </summary>
        public required string Name { get; set; }

        /// <summary>
        /// Description of the driver and how it can be used.
        /// </summary>
        public required string Description { get; set; }

        /// <summary>
        /// Lua script that is loaded to operate the temperature controller.
        /// </summary>
        /// <remarks>
        /// The API exposed is provided in documentation: docs/TemperatureDrivers.md
        /// </remarks>
        public required string Lua { get; set; }

        /// <summary>
        /// Configuration of temperature controller operation.
        /// </summary>
        public required TemperatureControllerScriptSettings Settings { get; set; }

        /// <summary>
        /// If true; this temperature controller driver can not be modified or deleted by the user.
        /// </summary>
        public bool IsBuiltin { get; init; }
    }
}
