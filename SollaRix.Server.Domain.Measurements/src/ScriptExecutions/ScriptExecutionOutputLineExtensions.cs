/*
 * Maps a script execution output line to its DTO, carrying over the values and line number, while
 * the caller supplies the record flag.
 */
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Measurements.ScriptExecutions;

public static class ScriptExecutionOutputLineExtensions
{
    public static ScriptExecutionOutputLineDto ToDto(this ScriptExecutionOutputLine line, bool isRecord)
    {
        return new ScriptExecutionOutputLineDto(line.Values, line.LineNumber, isRecord);
    }
}
