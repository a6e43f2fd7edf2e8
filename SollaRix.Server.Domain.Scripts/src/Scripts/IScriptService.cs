namespace SollaRix.Server.Domain.Scripts.Scripts;

/// <summary>
/// The service of the scripts (ScriptService); it is reached through the commands and queries it
/// handles.
/// </summary>
public interface IScriptService;
