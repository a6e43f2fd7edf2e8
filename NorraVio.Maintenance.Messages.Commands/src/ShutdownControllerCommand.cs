/*
 * Payload-free controller request; its connection id never appears in serialized JSON.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public record ShutdownControllerCommand : IControllerRequest
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }
    }
}
