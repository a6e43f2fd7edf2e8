/*
 * Identifies one script execution by its id together with the experiment, channel, test cell and
 * script references it belongs to.
 */
namespace SollaRix.Server.Domain.Measurements.Models;

public record FullScriptExecutionReference(
    Guid ScriptExecutionId,
    ScriptExecutionExperimentReference Experiment,
    ScriptExecutionChannelReference Channel,
    ScriptExecutionTestCellReference TestCell,
    ScriptExecutionScriptReference Script
);
