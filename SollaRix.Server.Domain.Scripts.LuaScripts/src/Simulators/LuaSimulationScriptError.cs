/*
 * Exception for a failing Lua script, carrying its line number and a code excerpt.
 */
namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class LuaSimulationScriptError(
        int lineNumber,
        string message,
        string codeBlock)
    : Exception(message)
{
    public int LineNumber { get; init; } = lineNumber;
    public string CodeBlock { get; init; } = codeBlock;
}
