/*
 * Certificate generation command; object initializers must set CommonNamePrefix, since the
 * required modifier enforces it.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Certificates;

[EntityInformation(Name = "Certificates")]
public class GenerateCertificate : BaseCommand
{
    public required string CommonNamePrefix { get; init; }
}
