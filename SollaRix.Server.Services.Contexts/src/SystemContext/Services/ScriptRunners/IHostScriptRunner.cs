namespace SollaRix.Server.Services.Contexts.SystemContext.Services.ScriptRunners;

/// <summary>
/// Script runner whose target system is the machine the server runs on.
/// </summary>
public interface IHostScriptRunner : IScriptRunner
{
}
