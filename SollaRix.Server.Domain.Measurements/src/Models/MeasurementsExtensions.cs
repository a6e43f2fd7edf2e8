namespace SollaRix.Server.Domain.Measurements.Models;

using System;
using System.Linq;
using Contract;
using Exports.OutputDtos;
using Common.Contract.References.Dtos;
using Common.Contract.Scripts;

/// <summary>
/// Extension methods for mapping measurement output field models to DTO representations.
/// </summary>
public static class OutputFieldExtensions
{
	/// <summary>
	/// Converts an <see cref="OutputField"/> to an <see cref="OutputFieldDto"/>.
	/// </summary>
	/// <param name="outputField">The output field to convert.</param>
	/// <returns>The DTO representation of the output field.</returns>
	public static OutputFieldDto ToDto(
		this OutputField outputField)
	{
		// Name, unit and type are passed through unchanged; nothing is validated or defaulted
		// here.
		return new OutputFieldDto(outputField.Name, outputField.Unit, outputField.Type);
	}

	/// <summary>
	/// Converts a <see cref="ScriptExecutionOutput"/> to a <see cref="ChartSourceFileDto"/>.
	/// </summary>
	/// <param name="source">The script execution output to convert.</param>
	/// <returns>The DTO representation of the script execution output.</returns>
	public static ChartSourceFileDto ToDto(
		this ScriptExecutionOutput source)
	{
		// The fields are copied into a new collection in their source order, each mapped by the
		// OutputField overload of ToDto. An output with no fields gives an empty list, while a
		// null Fields would throw on Select.
		return new ChartSourceFileDto
		{
			FileName = source.Name,
			Fields = [.. source.Fields.Select(ToDto)],
		};
	}
}

/// <summary>
/// Extension methods for mapping measurement reference models to DTO representations.
/// </summary>
public static class ReferenceDtoExtensions
{
	/// <summary>
	/// Converts a <see cref="ScriptExecutionExperimentReference"/> to a <see cref="ScriptExecutionExperimentReferenceDto"/>.
	/// </summary>
	/// <param name="reference">The experiment reference to convert.</param>
	/// <returns>The DTO representation of the experiment reference.</returns>
	public static ScriptExecutionExperimentReferenceDto ToDto(
		this ScriptExecutionExperimentReference reference)
	{
		// The four values map one to one and in the same order as in ToOutputDto, so the interface
		// form and the export form of a reference carry the same data.
		return new ScriptExecutionExperimentReferenceDto(
			reference.ExperimentId,
			reference.ExperimentName,
			reference.ExperimentCellGroupId,
			reference.ExperimentCellGroupName);
	}

	/// <summary>
	/// Converts a <see cref="ScriptExecutionExperimentReference"/> to a <see cref="ScriptExecutionExperimentReferenceOutputDto"/>.
	/// </summary>
	/// <param name="reference">The experiment reference to convert.</param>
	/// <returns>The output DTO representation of the experiment reference.</returns>
	public static ScriptExecutionExperimentReferenceOutputDto ToOutputDto(
		this ScriptExecutionExperimentReference reference)
	{
		return new ScriptExecutionExperimentReferenceOutputDto(
			reference.ExperimentId,
			reference.ExperimentName,
			reference.ExperimentCellGroupId,
			reference.ExperimentCellGroupName);
	}

	/// <summary>
	/// Converts a <see cref="ScriptExecutionScriptReference"/> to a <see cref="ScriptExecutionScriptReferenceDto"/>.
	/// </summary>
	/// <param name="script">The script reference to convert.</param>
	/// <returns>The DTO representation of the script reference.</returns>
	public static ScriptExecutionScriptReferenceDto ToDto(
		this ScriptExecutionScriptReference script)
	{
		// The script type goes through its own ToDto, so the DTO holds the contract form rather
		// than the domain value. ToOutputDto below maps the same three values in the same order.
		return new ScriptExecutionScriptReferenceDto(
			script.ScriptType.ToDto(),
			script.ScriptId,
			script.ScriptName);
	}

	/// <summary>
	/// Converts a <see cref="ScriptExecutionScriptReference"/> to a <see cref="ScriptExecutionScriptReferenceOutputDto"/>.
	/// </summary>
	/// <param name="script">The script reference to convert.</param>
	/// <returns>The output DTO representation of the script reference.</returns>
	public static ScriptExecutionScriptReferenceOutputDto ToOutputDto(
		this ScriptExecutionScriptReference script)
	{
		return new ScriptExecutionScriptReferenceOutputDto(
			script.ScriptType.ToDto(),
			script.ScriptId,
			script.ScriptName);
	}
}
