/*
 * The three ways an execution can end, as passed to FinishScript.
 */
namespace NorraVio.Scripts.State;

public enum ScriptExecutionEndType
{
    Finished,
    Stopped,
    Aborted
}
