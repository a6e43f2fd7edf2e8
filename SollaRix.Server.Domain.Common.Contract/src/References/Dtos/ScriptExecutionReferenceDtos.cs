using SollaRix.Server.Domain.Common.Contract.Scripts;

namespace SollaRix.Server.Domain.Common.Contract.References.Dtos;

/// <summary>
/// The experiment and cell group a script execution ran in.
/// </summary>
public record ScriptExecutionExperimentReferenceDto(
    Guid ExperimentId,
    string ExperimentName,
    Guid ExperimentCellGroupId,
    string ExperimentCellGroupName);

/// <summary>
/// The script a script execution ran.
/// </summary>
public record ScriptExecutionScriptReferenceDto(
    ScriptTypeDto ScriptType,
    Guid ScriptId,
    string ScriptName);
