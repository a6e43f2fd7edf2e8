/*
 * A temperature controller available to integrations, paired as a Guid and a name, both set only
 * at initialization.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public record IntegrationAvailableTemperatureControllerDto : IServerDto
    {
        public required Guid Id { get; init; }

        public required string Name { get; init; }
    }
}
