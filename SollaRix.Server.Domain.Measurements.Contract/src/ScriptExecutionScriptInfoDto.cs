/*
 * Holds one script's identity, type, version, name and position within a script execution as a
 * server DTO whose properties are init-only.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract;

public record ScriptExecutionScriptInfoDto : IServerDto
{
    // Script execution ID
    public required Guid ScriptExecutionId { get; init; }

    public required ScriptTypeDto ScriptType { get; init; }

    // Script component
    public required Guid ScriptId { get; init; }
    public required int ScriptVersion { get; init; }
    public required string ScriptName { get; init; }
    public string? ScriptDescription { get; init; }


    /// <summary>
    /// Required members must be set in the object initializer, while ScriptDescription and
    /// TemplateSource may be left null.
    /// </summary>
    public required int Position { get; init; }
    public ITemplateSource? TemplateSource { get; init; }
}
