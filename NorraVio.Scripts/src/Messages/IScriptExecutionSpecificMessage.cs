/*
 * Marks a message as addressed to one script execution by id.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts.Messages;

public interface IScriptExecutionSpecificMessage
{
    ScriptExecutionId ScriptExecutionId { get; }
}
