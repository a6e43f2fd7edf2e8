/*
 * Identifies a script execution by its id together with references to its experiment, script and
 * test cell.
 */
using SollaRix.Server.Domain.Common.Contract.References.Dtos;

namespace SollaRix.Server.Domain.Measurements.Contract.DataViews;

public record ScriptExecutionReferenceDto(Guid ScriptExecutionId, ScriptExecutionExperimentReferenceDto Experiment, ScriptExecutionScriptReferenceDto Script, SmallScriptExecutionTestCellReferenceDto TestCell);
