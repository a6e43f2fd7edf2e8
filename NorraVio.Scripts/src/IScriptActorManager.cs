/*
 * Finds or creates a script actor per execution id, sends messages to actors with or without a
 * reply, and collects overview statuses as a list.
 */
using NorraVio.Core.Message;
using NorraVio.Scripts.Messages;

namespace NorraVio.Scripts;

public interface IScriptActorManager
{
    Task<ScriptActor> GetOrCreateAsync(ScriptExecutionId scriptExecutionId);

    ValueTask TellScriptActorsAsync(object message);

    Task<object> AskScriptActorAsync(object message);

    Task<IList<ScriptExecutionOverviewDto>> GetStatusFromAllAsync();
}
