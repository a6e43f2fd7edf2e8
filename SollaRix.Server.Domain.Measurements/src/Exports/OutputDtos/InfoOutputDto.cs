/*
 * Bundles the identifying details of one script execution for export: its creation time,
 * experiment and cell group, test cell with its composition, script, and controller channel. Every
 * property of InfoOutputDto is required, so an object initializer that leaves one out does not
 * compile. The nested references are positional records whose members are init-only.
 */
#nullable enable
using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.TestCells;

namespace SollaRix.Server.Domain.Measurements.Exports.OutputDtos;

public class InfoOutputDto
{
    public required Guid ScriptExecutionId { get; set; }
    public required DateTimeOffset CreatedOn { get; set; }
    public required ScriptExecutionExperimentReferenceOutputDto Experiment { get; set; }
    public required SmallScriptExecutionTestCellReferenceOutputDto TestCell { get; set; }
    public required ScriptExecutionScriptReferenceOutputDto Script { get; set; }
    public required ScriptExecutionChannelReferenceOutputDto Channel { get; set; }
}

public record ScriptExecutionExperimentReferenceOutputDto(
    Guid ExperimentId,
    string ExperimentName,
    Guid ExperimentCellGroupId,
    string ExperimentCellGroupName
    );

public record ScriptExecutionScriptReferenceOutputDto(
    ScriptTypeDto ScriptType,
    Guid ScriptId,
    string ScriptName);
    
public record ScriptExecutionChannelReferenceOutputDto(
    TesterTypeDto ControllerType,
    Guid ControllerId,
    string ControllerName,
    Guid ChannelId,
    string ChannelName,
    string? ChannelBoardId,
    string? ChannelBoardSerialNumber);
    
public record SmallScriptExecutionTestCellReferenceOutputDto(
    Guid TestCellId,
    string CellTag,
    int CellBuildNumber,
    TestCellPatCellType PatCellType,
    TestCellCompositionOutputDto Composition
);

public record TestCellCompositionOutputDto
{
    /// <summary>
    /// Starts as an empty array, so it holds no null unless one is assigned.
    /// </summary>
    public IDynamicField[] Fields { get; set; } = [];
}
