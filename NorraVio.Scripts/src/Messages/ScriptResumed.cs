/*
 * Message announcing a resumed script, keyed by its configuration's execution id.
 */
using NorraVio.Core.Message;
using NorraVio.Scripts.Work;

namespace NorraVio.Scripts.Messages;

public record ScriptResumed(ScriptWorkConfiguration Configuration) : IScriptExecutionSpecificMessage
{
    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
}
