using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Scripts.Contract.Requests;

/// <summary>
/// One exported script file: a Lua script, or a composer file, encoded as Base64.
/// </summary>
public record GetScriptExportQueryResultFile(Guid ScriptId, ScriptTypeDto ScriptType, string Name, string ContentBase64);
