/*
 * Command data naming one certificate by its thumbprint, filed under the Certificates entity.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Certificates;

[EntityInformation(Name = "Certificates")]
public class ApplyCertificateFromCertificateStore : BaseCommand
{
    /// <summary>
    /// Required, so every object initializer has to set it.
    /// </summary>
    public required string Thumbprint { get; init; }
}
