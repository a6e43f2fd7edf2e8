/*
 * Record pairing a line number with a message and code excerpt.
 */
namespace SollaRix.Server.Domain.Scripts.LuaScripts.Checkers;

public record LuaScriptCheckerError(int LineNumber, string Message, string CodeBlock);
