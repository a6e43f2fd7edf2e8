/*
 * Empty controller request; JsonIgnore keeps NetworkConnectionId out of serialized messages.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public record RestartControllerSoftwareCommand : IControllerRequest
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }
    }
}
