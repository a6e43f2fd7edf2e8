/*
 * Message announcing that a script execution paused, keyed by its configuration's execution id.
 */
using NorraVio.Core.Message;
using NorraVio.Scripts.Work;

namespace NorraVio.Scripts.Messages;

public record ScriptPaused(ScriptWorkConfiguration Configuration)
    : IScriptExecutionSpecificMessage
{
    public ScriptExecutionId ScriptExecutionId => Configuration.ScriptExecutionId;
}
