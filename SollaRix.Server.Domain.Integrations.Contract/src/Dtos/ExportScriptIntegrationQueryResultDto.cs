/*
 * Wraps the single exported script file returned by a script export query.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public record ExportScriptIntegrationQueryResultDto
    (
        ExportScriptIntegrationQueryResultFileDto File
    ) : IServerDto;
}
