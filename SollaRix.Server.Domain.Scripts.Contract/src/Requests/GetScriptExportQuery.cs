using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Scripts.Contract.Dtos;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests;

/// <summary>
/// Exports the scripts as files. A composer script is exported as Lua when TargetScriptType is Lua,
/// otherwise as a composer file.
/// </summary>
[EntityInformation(Name = ScriptConstants.ScriptEntityName)]
public record GetScriptExportQuery : ISingleQuery<GetScriptExportQueryResultDto>
{
    public Guid[] ScriptIds { get; init; } = [];

    public ScriptTypeDto? TargetScriptType { get; init; }
}
