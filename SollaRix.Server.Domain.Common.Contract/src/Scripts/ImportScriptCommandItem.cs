namespace SollaRix.Server.Domain.Common.Contract.Scripts;

/// <summary>
/// One file of a script import: its name, kind and content as Base64.
/// </summary>
public record ImportScriptCommandItem(string Name, ScriptTypeDto ScriptType, string ContentBase64);
