/*
 * Controller request whose only payload is a required common-name prefix; the connection id is
 * left out of JSON.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public class GenerateHttpsCertificate : IControllerRequest
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }
        public required string CommonNamePrefix { get; init; }
    }
}
