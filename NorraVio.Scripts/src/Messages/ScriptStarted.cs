/*
 * Message announcing a started script, keyed by its configuration's execution id.
 */
using NorraVio.Core.Message;
using NorraVio.Scripts.Work;

namespace NorraVio.Scripts.Messages;

public record ScriptStarted(ScriptWorkConfiguration Configuration) : IScriptExecutionSpecificMessage
{
    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
}
