/*
 * Callback to an actor's owner, with a reason, when that actor stops.
 */
using NorraVio.Core.Message;

namespace NorraVio.Scripts;

public interface IScriptActorParent
{
    ValueTask OnStopped(ScriptActor actor, string reason);
}
