using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Chambers.Models
{
    /// <summary>
    /// Solution specific connection to a chamber controller or temperature log device that is built into the software.
    /// </summary>
    public record BuiltInTemperatureControllerConnection : ITemperatureControllerConnection
    {
        /// <inheritdoc />
        public required Guid ControllerId { get; set; }

        /// <inheritdoc />
        public required string ControllerName { get; set; }

        /// <inheritdoc />
        public required Guid TemperatureControllerId { get; set; }

        /// <inheritdoc />
        public required string TemperatureControllerName { get; set; }

        /// <inheritdoc />
        public required TemperatureControllerAssignmentMode AssignmentMode { get; set; }

        /// <inheritdoc />
        public required TemperatureControllerType TemperatureControllerType { get; set; }
    }
}
