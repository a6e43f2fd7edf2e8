/*
 * Converts script execution state into message DTOs using overloaded ToDto extension methods. The
 * execution overview conversion calls the other overloads for the end type, the parameter and each
 * export, and each export conversion in turn converts its field types.
 */
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.State;
using System;
using System.Linq;

namespace NorraVio.Scripts.Extensions;

public static class ScriptStateExtensions
{
    public static ScriptExecutionOverviewDto ToDto(this ScriptExecutionState executionState)
    {
        // A missing parameter becomes a placeholder DTO with empty Guids and "None" names, never
        // null. Exports are built from the values of the Exports entries, so their keys are
        // dropped.
        return new ScriptExecutionOverviewDto
        {
            ScriptExecutionId = executionState.Id.Id,
            ScriptExecutionAttempt = executionState.Id.Attempt,
            EndedOn = executionState.EndedOn,
            StartedOn = executionState.StartedOn,
            PausedOn = executionState.PausedOn,
            ScriptExecutionEndType = executionState.ScriptExecutionEndType.ToDto(),
            Parameter = (executionState.Parameter?.ToDto() ?? new ScriptExecutionParameterDto(Guid.Empty, "None", Guid.Empty, "None", Guid.Empty, "None")),
            Exports = executionState.Exports.Select(i => i.Value.ToDto()).ToArray(),
        };
    }

    public static ScriptExecutionEndTypeDto? ToDto(this ScriptExecutionEndType? source)
    {
        if (source is not null)
        {
            // Any end type other than these three throws NotSupportedException.
            return source.Value switch
            {
                ScriptExecutionEndType.Aborted => ScriptExecutionEndTypeDto.Aborted,
                ScriptExecutionEndType.Finished => ScriptExecutionEndTypeDto.Finished,
                ScriptExecutionEndType.Stopped => ScriptExecutionEndTypeDto.Stopped,
                _ => throw new NotSupportedException($"Cannot convert {source}"),
            };
        }
        // A null end type maps to a null DTO value.
        return default;

    }

    /// <summary>
    /// The six values are passed by position, so their order must match the DTO constructor's
    /// parameter order.
    /// </summary>
    public static ScriptExecutionParameterDto ToDto(this ScriptExecutionParameter source)
        => new (source.ExperimentId, source.ExperimentName, source.CellGroupId, source.CellGroupName, source.ScriptId, source.ScriptName);

    public static ExportDto ToDto(this ExportState state)
    {
        // The export's FileName becomes the DTO's Name.
        return new ExportDto
        {
            FieldTypes = state.TargetFieldTypes.Select(i => i.ToDto()).ToArray(),
            Name = state.FileName,
            LastLineNumber = state.LastLineNumber,
        };
    }

    public static ExportFieldTypeDto ToDto(this NorraVio.Board.Messages.HeaderFieldType state)
    {
        return new ExportFieldTypeDto
        {
            Name = state.Name,
            Unit = state.Unit,
            FieldType = state.FieldType,
        };
    }
}
