/*
 * Message carrying named string values for one script execution attempt, tagged with a file name
 * and line number, plus a Record flag.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Messages;

public record DataCollectorMessage(Guid ScriptExecutionId, 
    int Attempt, string FileName, long LineNumber, Dictionary<string, string> Values, bool Record)
        : IScriptExecutionDataCollectorMessage
{
}
