/*
 * Controller request whose typed reply is a CertificateConfiguration; it serializes with no
 * fields.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public record GetHttpsCertificateConfiguration :
        IControllerRequestFor<CertificateConfiguration>
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }
    }
}
