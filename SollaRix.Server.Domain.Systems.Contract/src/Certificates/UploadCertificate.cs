/*
 * Upload command carrying certificate and key file contents as raw bytes plus a password, all
 * required at initialization.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Certificates;

[EntityInformation(Name = "Certificates")]
public class UploadCertificate : BaseCommand
{
    public required byte[] CertFileBytes { get; init; }

    public required byte[] KeyFileBytes { get; init; }

    public required string Password { get; init; }
}
