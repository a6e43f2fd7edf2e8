/*
 * Message announcing that a script execution ended and how, keyed by its configuration's execution
 * id.
 */
using NorraVio.Core.Message;
using NorraVio.Scripts.State;

namespace NorraVio.Scripts.Messages;

public record ScriptEnded(Work.ScriptWorkConfiguration Configuration, ScriptExecutionEndType ScriptExecutionEndType)
    : IScriptExecutionSpecificMessage
{
    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
}
