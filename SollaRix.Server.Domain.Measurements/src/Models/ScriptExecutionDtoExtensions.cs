/*
 * Maps measurement-domain script execution models into contract DTOs and into export output DTOs.
 * The main ScriptExecution mapper combines the stored execution with its test cell, the known data
 * views and live data collector state. It hands each nested reference to the smaller mappers
 * below. Enum mappings are plain casts, so they rely on the model and DTO enums having matching
 * underlying values. Overloads share the names ToDto and ToDto2 and are told apart by their
 * receiver type.
 */
using SollaRix.Server.Domain.Common.Contract.References.Dtos;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Exports.OutputDtos;

namespace SollaRix.Server.Domain.Measurements.Models;

public static class ScriptExecutionDtoExtensions
{

	/// <summary>
	/// ScriptExecutionId takes the script's own Id; every other field keeps its name, and only
	/// ScriptType goes through a mapper.
	/// </summary>
	public static ScriptExecutionScriptInfoDto ToInfoDto(this ScriptExecutionScript script)
	{
		return new()
		{
			ScriptExecutionId = script.Id,
			ScriptType = script.ScriptType.ToDto(),
			ScriptId = script.ScriptId,
			ScriptVersion = script.ScriptVersion,
			ScriptName = script.ScriptName,
			ScriptDescription = script.ScriptDescription,
			Position = script.Position,
			TemplateSource = script.TemplateSource,
		};
	}

    public static ScriptExecutionDto ToDto(
		this ScriptExecution execution
		,ScriptExecutionTestCell testCell
		, DataView[] dataAnalysis
		, DataCollectorPublicState[] currentState)
    {
        // Takes the Patch of the first collector state whose patch belongs to this execution; when
        // a patch is found, its live values take precedence over StatisticsCache below.
        var partial = currentState.FirstOrDefault(i => i.Patch?.ScriptExecutionId == execution.Id).Patch;
        // DataViews keeps only views with at least one slot pointing at this execution, then
        // orders their references by name. Progress is forced to 100 once the state counts as
        // finished; otherwise it follows the patch, then the cache. For example, a running
        // execution with patch progress 40 and cached progress 35 reports 40. Error and warning
        // flags and the temperature request always come from the cache.
        return new ScriptExecutionDto
        {
            Id = execution.Id,

            Attempt = execution.Attempt,
            State = execution.State,
            Experiment = execution.Experiment.ToDto(),
            Channel = execution.Channel.ToDto(),
            TestCell = execution.TestCell.ToDto(testCell),
            Script = execution.Script.ToDto(),
            Position = execution.Position,
            CreatedOn = execution.CreatedOn,
            QueuedOn = execution.QueuedOn,
            StartedExecutionServerInfoOn = execution.StartedExecutionServerInfoOn,
            FinishedExecutionServerInfoOn = execution.FinishedExecutionServerInfoOn,
            DataCollectedOn = execution.DataCollectedOn,
            DataViews = dataAnalysis
                .Where(i => i.Slots.Any(s => s.ScriptExecution.ScriptExecutionId == execution.Id))
                .Select(i => i.ToReference())
                .OrderBy(i => i.Name)
                .ToArray(),
            RelativeExportPath = execution.RelativeExportPath,

            Cycle = partial?.Cycle ?? execution.StatisticsCache.Cycle,
            Step = partial?.Step ?? execution.StatisticsCache.Step,
            Progress =
                execution.State.IsFinished() ?
                    100 :
                    partial?.Progress ?? execution.StatisticsCache.Progress,
            Time = partial?.Time ?? execution.StatisticsCache.Time,
            HasNotConfirmedErrors = execution.StatisticsCache.HasNotConfirmedErrors,
            HasNotConfirmedWarnings = execution.StatisticsCache.HasNotConfirmedWarnings,
            TemperatureRequest = execution.StatisticsCache.TemperatureRequest?.ToDto(),
            TemperatureController = execution.TemperatureController.ToDto()
        };
    }

	/// <summary>
	/// Short reference form of a data view, used for the DataViews list of an execution.
	/// </summary>
	public static DataViewReferenceDto ToReference(this DataView dataAnalysis)
	{
		return new ()
		{
			Id = dataAnalysis.Id,
			Name = dataAnalysis.Name,
			Type = dataAnalysis.Type.ToDto()
		};
	}

	public static ScriptExecutionChannelReferenceDto ToDto(
		this ScriptExecutionChannelReference reference)
	{
		return new(
			reference.ControllerType.ToDto2(),
			reference.ControllerId,
			reference.ControllerName,
			reference.ChannelId,
			reference.ChannelName,
			reference.ChannelBoardId,
			reference.ChannelBoardSerialNumber);
	}

	/// <summary>
	/// Takes the same seven values, in the same order, as the contract ToDto above, but builds the
	/// export output type.
	/// </summary>
	public static ScriptExecutionChannelReferenceOutputDto ToOutputDto(
		this ScriptExecutionChannelReference reference)
	{
		return new(
			reference.ControllerType.ToDto2(),
			reference.ControllerId,
			reference.ControllerName,
			reference.ChannelId,
			reference.ChannelName,
			reference.ChannelBoardId,
			reference.ChannelBoardSerialNumber);
	}

	public static Common.Contract.Controllers.TesterTypeDto ToDto2(
		this Common.Contract.Controllers.TesterType testerType)
	{
		// The cast keeps the numeric value, so a TesterType value with no matching TesterTypeDto
		// member still passes through unchanged.
		return (Common.Contract.Controllers.TesterTypeDto)testerType;
	}

	/// <summary>
	/// Needs only the reference, so it leaves out the build number and composition, which come from
	/// ScriptExecutionTestCell.
	/// </summary>
	public static SmallScriptExecutionTestCellReferenceDto ToSmallDto(
		this ScriptExecutionTestCellReference reference)

	{
		return new(
			reference.TestCellId,
			reference.CellTag,
			reference.PatCellType);
	}

	/// <summary>
	/// Puts CellTag before the build number, while the contract ToDto below puts the build number
	/// first, so the two constructors differ in argument order.
	/// </summary>
	public static SmallScriptExecutionTestCellReferenceOutputDto ToOutputDto(
		this ScriptExecutionTestCellReference reference, ScriptExecutionTestCell testCell)
	{
		return new(
			reference.TestCellId,
			reference.CellTag,
			testCell.CellBuildNumber,
			reference.PatCellType,
			testCell.Composition.ToOutputDto());
	}

	public static TestCellCompositionOutputDto ToOutputDto(
		this ScriptExecutionComposition composition)
	{
		return new()
		{
			Fields = composition.Fields,
		};
	}

	public static ScriptExecutionTestCellReferenceDto ToDto(
		this ScriptExecutionTestCellReference reference, ScriptExecutionTestCell testCell)
	{
		return new(
			reference.TestCellId,
			testCell.CellBuildNumber,
			reference.CellTag,
			reference.PatCellType,
			testCell.Composition.ToDto());
	}

	/// <summary>
	/// Builds the short script reference from type, id and name only.
	/// </summary>
	public static ScriptExecutionScriptReferenceDto ToDto2(
		this ScriptExecutionScriptReference reference)
	{
		return new(
			reference.ScriptType.ToDto(),
			reference.ScriptId,
			reference.ScriptName);
	}

	public static Common.Contract.Scripts.ScriptTypeDto ToDto(
		this Common.Contract.Scripts.ScriptType scriptType)
	{
		return (Common.Contract.Scripts.ScriptTypeDto)scriptType;
	}

	public static ScriptExecutionCompositionDto ToDto(this ScriptExecutionComposition composition)
	{
		// The composition Fields go to the DTO constructor as they are, with no per-field mapping.
		return new(composition.Fields);
	}

	public static ScriptExecutionStatisticsTemperatureRequestDto ToDto(this ScriptExecutionStatisticsTemperatureRequest model)
	{
		return new()
		{
			TemperatureControllerId = model.TemperatureControllerId,
			SetPointTemperature = model.SetPointTemperature,
			MaximumSlope = model.MaximumSlope,
			IsDoneWaiting = model.IsDoneWaiting,
			RequestedAt = model.RequestedAt,
			WillWaitUntil = model.WillWaitUntil
		};
	}

	/// <summary>
	/// A missing temperature controller maps to null, which lets the execution mapper call this on
	/// an optional reference without checking it first.
	/// </summary>
	public static ScriptExecutionTemperatureControllerReferenceDto? ToDto(this ScriptExecutionTemperatureControllerReference? reference)
	{
		if(reference == null)
		{
			return null;
		}

		return new ()
		{
			TemperatureControllerName = reference.TemperatureControllerName,
			TemperatureControllerId = reference.TemperatureControllerId
		};
	}
}
