/*
 * Extension methods over script execution states: one checks whether a nullable state is one of
 * three finishing values, and the other translates runtime states into this contract's enum member
 * by member.
 */
using System;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public static class ScriptExecutionStateExtensions
    {
        /// <summary>
        /// Returns true only for BrokenImport, Failed or Success; null and every other value give
        /// false, because the or-pattern never matches null.
        /// </summary>
        public static bool IsFinished(this ScriptExecutionState? state) =>
            state is ScriptExecutionState.BrokenImport or ScriptExecutionState.Failed or ScriptExecutionState.Success;

        /// <summary>
        /// Maps by member name, not by integer value, so the two enums can be ordered differently.
        /// A value outside the six listed, such as an undefined integer cast to the enum, throws
        /// ArgumentOutOfRangeException, so each new source member needs its own arm here.
        /// </summary>
        public static ExperimentScriptExecutionRuntimeStateDto ToExperimentDto(
            this ScriptExecutionRuntimeStateDto state) =>
            state switch
            {
                ScriptExecutionRuntimeStateDto.Exporting => ExperimentScriptExecutionRuntimeStateDto.Exporting,
                ScriptExecutionRuntimeStateDto.BrokenImport => ExperimentScriptExecutionRuntimeStateDto.BrokenImport,
                ScriptExecutionRuntimeStateDto.FullQueue => ExperimentScriptExecutionRuntimeStateDto.FullQueue,
                ScriptExecutionRuntimeStateDto.FullStorage => ExperimentScriptExecutionRuntimeStateDto.FullStorage,
                ScriptExecutionRuntimeStateDto.Deleting => ExperimentScriptExecutionRuntimeStateDto.Deleting,
                ScriptExecutionRuntimeStateDto.NoConnection => ExperimentScriptExecutionRuntimeStateDto.NoConnection,
                _ => throw new ArgumentOutOfRangeException(nameof(state), state, "Unknown ScriptExecutionRuntimeStateDto value")
            };
    }
}
