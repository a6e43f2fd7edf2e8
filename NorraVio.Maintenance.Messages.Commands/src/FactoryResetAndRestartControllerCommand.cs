/*
 * Payload-free controller request for a factory reset followed by a restart.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public record FactoryResetAndRestartControllerCommand : IControllerRequest
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }
    }
}
