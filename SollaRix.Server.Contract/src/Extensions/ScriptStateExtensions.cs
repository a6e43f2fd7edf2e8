/*
 * Maps a script execution status onto the live-data ScriptState; Waiting and PrepareForStart both
 * become Waiting.
 */
using System;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure.Streams.LiveData.Data;

namespace SollaRix.Server.Contract.Extensions
{
    public static class ScriptStateExtensions
    {
        public static ScriptState ToScriptState(this ScriptExecutionStatusEnum state)
        {
            // Any status without an arm throws ArgumentOutOfRangeException, so a new enum member
            // needs a mapping here.
            return state switch
            {
                ScriptExecutionStatusEnum.Waiting => ScriptState.Waiting,
                ScriptExecutionStatusEnum.PrepareForStart => ScriptState.Waiting,
                ScriptExecutionStatusEnum.Started => ScriptState.Running,
                ScriptExecutionStatusEnum.Ended => ScriptState.Finished,
                ScriptExecutionStatusEnum.Stopped => ScriptState.Stopped,
                ScriptExecutionStatusEnum.Aborted => ScriptState.Aborted,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
