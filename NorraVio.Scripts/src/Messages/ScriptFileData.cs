/*
 * Message carrying one file's raw values for a script execution, stamped with local creation time.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts.Messages;

public record ScriptFileData(
    ScriptExecutionId ScriptExecutionId,
    string FileName,
    string[] Values,
    bool Record) : IScriptExecutionSpecificMessage
{
    public DateTimeOffset CreatedOn { get; } = DateTimeOffset.Now;
}
