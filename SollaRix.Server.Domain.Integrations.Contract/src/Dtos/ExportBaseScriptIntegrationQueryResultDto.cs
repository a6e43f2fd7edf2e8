/*
 * Result of a base-script export query, holding the exported content as one required string.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public record ExportBaseScriptIntegrationQueryResultDto : IServerDto
    {
        public required string ContentBase64 { get; set; }
    }
}
