/*
 * Describes one exported integration script by its reference, name, script type and content
 * string. Every member is required, so each must be set when the object is created.
 */
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public record ExportScriptIntegrationQueryResultFileDto : IServerDto
    {
        public required Ref Ref { get; set; }

        public required string Name { get; set; }

        public required IntegrationScriptType ScriptType { get; set; }

        public required string ContentBase64 { get; set; }
    }
}
