/*
 * Holds script execution states in a public dictionary keyed by Guid.
 */
namespace NorraVio.Scripts.State;

public class ScriptsState
{
    public IDictionary<Guid, ScriptExecutionState> Scripts = new Dictionary<Guid, ScriptExecutionState>();
}
