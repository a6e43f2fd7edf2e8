/*
 * Controller request carrying certificate and key file contents plus a password, all required at
 * initialization.
 */
using NorraVio.Core.Actors;
using System.Text.Json.Serialization;

namespace NorraVio.Maintenance.Messages.Commands
{
    public class UploadHttpsCertificate : IControllerRequest
    {
        [JsonIgnore]
        public string? NetworkConnectionId { get; set; }

        /// <summary>
        /// System.Text.Json writes byte arrays as Base64 strings.
        /// </summary>
        public required byte[] CertFileBytes { get; init; }
        public required byte[] KeyFileBytes { get; init; }
        public required string Password { get; init; }
    }
}
