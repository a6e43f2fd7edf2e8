using System.Text.Json.Serialization;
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

        /// <summary>
        /// Name and id of the tester that created this temperature controller, if a tester did.
        /// </summary>
        public string CreatedByControllerName { get; set; } = "";

        public Guid? CreatedByControllerId { get; set; }

        public string? ChamberName { get; set; }

        public Guid? ChamberId { get; set; }
    }

    /// <summary>
    /// The driver of a temperature controller: a stored Lua script or a built-in one.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
    [JsonDerivedType(typeof(TemperatureControlScriptReference), "script")]
    [JsonDerivedType(typeof(BuiltInTemperatureControlScriptReference), "builtIn")]
    public interface ITemperatureControlScriptReference;

    /// <summary>
    /// How the server reaches a temperature controller.
    /// </summary>
    [JsonPolymorphic(TypeDiscriminatorPropertyName = "_t")]
    [JsonDerivedType(typeof(NetworkTemperatureControllerConnection), "network")]
    [JsonDerivedType(typeof(BuiltInTemperatureControllerConnection), "builtIn")]
    public interface ITemperatureControllerConnection;

    public enum TemperatureControllerType
    {
        I16Chamber = 0,
        TempController1 = 1,
        Simulated = 2,
    }

    public enum TemperatureControllerAssignmentMode
    {
        Automatic = 1,
        Manual = 2
    }
}
