/*
 * Tells whether a script execution status is final. The check returns true only for Aborted, Ended
 * or Stopped, and false for every other status.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels
{
    public static class ScriptExecutionStatusEnumExtensions
    {
        public static bool IsCompletedInAnyWay(this ScriptExecutionStatusEnum state)
        {
            return state == ScriptExecutionStatusEnum.Aborted || state == ScriptExecutionStatusEnum.Ended || state == ScriptExecutionStatusEnum.Stopped;
        }
    }
}
