/*
 * Describes script executions by experiment, cell group and script, their timestamps, exports and
 * optional end type, plus a message carrying a list of execution ids.
 */
using NorraVio.Device.Messages.Other;
using NorraVio.Device.Messages.Scripts.Commands;
using System;

namespace NorraVio.Device.Messages.Scripts;

public record ScriptExecutionParameterDto(
    Guid ExperimentId,
    string ExperimentName,
    Guid CellGroupId,
    string CellGroupName,
    Guid ScriptId,
    string ScriptName);

public record struct ScriptExecutionOverviewDto : IDto
{
    /// <summary>
    /// Object initializers must set both the id and the attempt, but
    /// default(ScriptExecutionOverviewDto) leaves them unset.
    /// </summary>
    public required Guid ScriptExecutionId { get; set; }
    public required int ScriptExecutionAttempt { get; set; }

    public DateTimeOffset CreatedOn { get; set; }
    /// <summary>
    /// Unlike CreatedOn, these three timestamps are nullable and may be absent.
    /// </summary>
    public DateTimeOffset? StartedOn { get; set; }
    public DateTimeOffset? EndedOn { get; set; }
    public DateTimeOffset? PausedOn { get; set; }

    public ScriptExecutionParameterDto Parameter { get; set; }
    /// <summary>
    /// With no initializer here, Exports stays null unless assigned, unlike ExportDto.FieldTypes.
    /// </summary>
    public ExportDto[] Exports { get; set; }
    public ScriptExecutionEndTypeDto? ScriptExecutionEndType { get; set; }
}

public record struct ScriptExecutionsOverviewDto
    (ScriptExecutionId[] ScriptExecutionIds) : IDto;
