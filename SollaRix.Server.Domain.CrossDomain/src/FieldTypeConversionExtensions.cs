/*
 * Maps device script execution overviews and exports into measurement-domain DTOs field by field.
 * The array and single overview mappers chain down through the end type, parameter and export
 * mappers, and each export's field types become OutputField values. An exception in any element's
 * mapping escapes the whole array conversion.
 */
using SollaRix.Server.Domain.Controller.Runtime.CrossDomain;
using SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.CrossDomain;

public static class FieldTypeConversionExtensions
{
    public static MeasurementScriptExecutionOverviewDto[] ToMeasurementsDto(
        this NorraVio.Device.Messages.Scripts.ScriptExecutionOverviewDto[] from)
    {
        // An empty input array gives an empty result array.
        return from.Select(i => i.ToMeasurementDto())
            .ToArray();
    }


    public static MeasurementScriptExecutionOverviewDto ToMeasurementDto(
        this NorraVio.Device.Messages.Scripts.ScriptExecutionOverviewDto from)
    {
        // A null Exports stays null instead of becoming an empty array. An end type other than
        // Finished, Stopped or Aborted makes the whole mapping throw.
        return new MeasurementScriptExecutionOverviewDto
        {
            ScriptExecutionId = from.ScriptExecutionId,
            ScriptExecutionAttempt = from.ScriptExecutionAttempt,
            CreatedOn = from.CreatedOn,
            EndedOn = from.EndedOn,
            ScriptExecutionEndType = from.ScriptExecutionEndType.ToMeasurementDto(),
            StartedOn = from.StartedOn,
            PausedOn = from.PausedOn,
            Parameter = from.Parameter.ToMeasurementDto(),
            Exports = from.Exports?.Select(e => e.ToMeasurementDto()).ToArray(),
        };
    }


    /// <summary>
    /// A null end type stays null. Finished, Stopped and Aborted map one to one; any other value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public static MeasurementScriptExecutionEndTypeDto? ToMeasurementDto(
        this NorraVio.Device.Messages.Scripts.ScriptExecutionEndTypeDto? from)
    {
        return from switch
        {
            null => null,
            NorraVio.Device.Messages.Scripts.ScriptExecutionEndTypeDto.Finished =>
                MeasurementScriptExecutionEndTypeDto.Finished,
            NorraVio.Device.Messages.Scripts.ScriptExecutionEndTypeDto.Stopped => MeasurementScriptExecutionEndTypeDto.Stopped,
            NorraVio.Device.Messages.Scripts.ScriptExecutionEndTypeDto.Aborted =>
                MeasurementScriptExecutionEndTypeDto.Aborted,
            _ => throw new ArgumentOutOfRangeException(nameof(from), from,
                "script execution end type could not be converted"),
        };
    }
    

    public static DataCollectorScriptExecutionOutputDto ToMeasurementDto(
        this NorraVio.Device.Messages.Scripts.ExportDto from)
    {
        // The export's Name becomes FileName, and the field types are converted one by one through
        // ToOutputField.
        return new DataCollectorScriptExecutionOutputDto
        {
            FileName = from.Name,
            FieldTypes = from.FieldTypes.Select(i => i.ToOutputField()).ToArray(),
            LastLineNumber = from.LastLineNumber,
        };
    }


    public static MeasurementScriptExecutionParameterDto ToMeasurementDto(
        this NorraVio.Device.Messages.Scripts.ScriptExecutionParameterDto from)
    {
        // The arguments are positional, so their order must match the parameter DTO's constructor:
        // experiment id and name, then cell group id and name, then script id and name.
        return new MeasurementScriptExecutionParameterDto(from.ExperimentId, from.ExperimentName, from.CellGroupId,
            from.CellGroupName, from.ScriptId, from.ScriptName);
    }


    public static OutputField ToOutputField(this NorraVio.Device.Messages.Scripts.ExportFieldTypeDto dto)
    {
        // Name, unit and field type are passed positionally in that order.
        return new OutputField(dto.Name, dto.Unit, dto.FieldType);
    }
    

    public static MapOverviewsResultOutput ToMapOverviewsResultOutput(this NorraVio.Device.Messages.Scripts.ExportDto export, ScriptExecution execution)
    {
        // Both overloads use only the execution's id and the export's name, with a fixed third
        // argument of 0. No other export data is used.
        return new MapOverviewsResultOutput(execution.Id, export.Name, 0);
    }
    

    public static MapOverviewsResultOutput ToMapOverviewsResultOutput(this ScriptExecutionOutput export, ScriptExecution execution)
    {
        return new MapOverviewsResultOutput(execution.Id, export.Name, 0);
    }
}
