/*
 * Maps script execution domain objects to integration DTOs. An execution, its outputs and their
 * fields are copied into nested DTOs, and both state enums are translated case by case. The enum
 * mappings throw ArgumentOutOfRangeException for any value without an explicit case, so a new
 * domain state needs a matching case here before it can be mapped.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Integrations.Integration.Mapping;

public static class ScriptExecutionIntegrationExtensions
{
    /// <summary>
    /// Experiment, Script and TestCell are dereferenced directly, so all three must be non-null.
    /// The outputs come from the caller rather than from the execution, and an empty array yields
    /// an empty Outputs.
    /// </summary>
    public static IntegrationScriptExecutionDto ToIntegrationDto(
        this ScriptExecution scriptExecution,
        ScriptExecutionOutput[] outputs)
    {
        return new IntegrationScriptExecutionDto
        {
            Id = scriptExecution.Id,
            ExperimentName = scriptExecution.Experiment.ExperimentName,
            GroupName = scriptExecution.Experiment.ExperimentCellGroupName,
            ScriptName = scriptExecution.Script.ScriptName,
            TestCellTag = scriptExecution.TestCell.CellTag,
            State = scriptExecution.State.ToIntegrationState(),
            Attempt = scriptExecution.Attempt,
            CreatedOn = scriptExecution.CreatedOn,
            StartedExecutionServerInfoOn = scriptExecution.StartedExecutionServerInfoOn,
            FinishedExecutionServerInfoOn = scriptExecution.FinishedExecutionServerInfoOn,
            DataCollectedOn = scriptExecution.DataCollectedOn,
            RelativeExportPath = scriptExecution.RelativeExportPath,
            Outputs = outputs.Select(o => o.ToIntegrationDto()).ToArray()
        };
    }

    /// <summary>
    /// Fields are mapped in their existing order, and the import state goes through
    /// ToIntegrationImportState, so an unmapped state throws here.
    /// </summary>
    public static IntegrationScriptExecutionOutputDto ToIntegrationDto(this ScriptExecutionOutput output)
    {
        return new IntegrationScriptExecutionOutputDto
        {
            Name = output.Name,
            Fields = output.Fields.Select(f => f.ToIntegrationDto()).ToArray(),
            ImportState = output.ImportState.ToIntegrationImportState()
        };
    }

    /// <summary>
    /// Name, Unit and Type are copied as they are, with no conversion.
    /// </summary>
    public static IntegrationOutputFieldDto ToIntegrationDto(this OutputField field)
    {
        return new IntegrationOutputFieldDto
        {
            Name = field.Name,
            Unit = field.Unit,
            Type = field.Type
        };
    }

    /// <summary>
    /// Only InProgress, Done and Canceled are mapped. Any other value, including an undefined
    /// integer cast to the enum, throws.
    /// </summary>
    public static IntegrationScriptExecutionOutputImportState ToIntegrationImportState(
        this ScriptExecutionOutputImportState importState)
    {
        return importState switch
        {
            ScriptExecutionOutputImportState.InProgress => IntegrationScriptExecutionOutputImportState.InProgress,
            ScriptExecutionOutputImportState.Done => IntegrationScriptExecutionOutputImportState.Done,
            ScriptExecutionOutputImportState.Canceled => IntegrationScriptExecutionOutputImportState.Canceled,
            _ => throw new ArgumentOutOfRangeException(nameof(importState), importState, "Unknown ScriptExecutionOutputImportState value")
        };
    }

    /// <summary>
    /// Each listed domain state maps to the integration state with the same name. Because every
    /// case is explicit, a state added to the domain enum throws here instead of passing through
    /// unmapped.
    /// </summary>
    public static IntegrationScriptExecutionState ToIntegrationState(this ScriptExecutionState state)
    {
        return state switch
        {
            ScriptExecutionState.NotSent => IntegrationScriptExecutionState.NotSent,
            ScriptExecutionState.Executed => IntegrationScriptExecutionState.Executed,
            ScriptExecutionState.Failed => IntegrationScriptExecutionState.Failed,
            ScriptExecutionState.Inconsistent => IntegrationScriptExecutionState.Inconsistent,
            ScriptExecutionState.Incomplete => IntegrationScriptExecutionState.Incomplete,
            ScriptExecutionState.Sent => IntegrationScriptExecutionState.Sent,
            ScriptExecutionState.Executing => IntegrationScriptExecutionState.Executing,
            // The states an imported run is stored with, so an import reads back as it came in.
            ScriptExecutionState.Waiting => IntegrationScriptExecutionState.Waiting,
            ScriptExecutionState.WaitingForLogin => IntegrationScriptExecutionState.WaitingForLogin,
            ScriptExecutionState.Running => IntegrationScriptExecutionState.Running,
            ScriptExecutionState.WaitingForStop => IntegrationScriptExecutionState.WaitingForStop,
            ScriptExecutionState.FinishedWithError => IntegrationScriptExecutionState.FinishedWithError,
            ScriptExecutionState.FinishedSuccessfully => IntegrationScriptExecutionState.FinishedSuccessfully,
            ScriptExecutionState.Stopped => IntegrationScriptExecutionState.Stopped,
            _ => throw new ArgumentOutOfRangeException(nameof(state), state, "Unknown ScriptExecutionState value")
        };
    }
}
