/*
 * Represents a test cell in an experiment together with its build and the script executions run on
 * it. The parameterless constructor defaults the text to empty strings and Executions to an empty
 * array, while the copy constructor backs `with` expressions and shares references with its
 * source.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentTestCellDto
{
	[Key]
	public Guid TestCellId { get; set; }
	
	public string CellTag { get; set; }
	
	public bool HasPatButton { get; set; }
	
	public TestCellCompositionDto? Composition { get; set; }
	
	public ChannelReferenceDto? Channel { get; set; }
	
	public TestCellPatCellType TestCellPatCellType { get; set; }
	
	public required int BuildNumber { get; set; }
	
	public required string BuildName { get; set; }
	
	public ExperimentScriptExecutionDto[] Executions { get; set; }
	
	public bool FreedEarly { get; set; }

	public string ToTestCellReferenceString()
	{
		// Trim only removes outer spaces. For example, CellTag "A1", BuildNumber 3 and an empty
		// BuildName give "A1 #3", and an empty CellTag with BuildName "X" gives "#3 X".
		return $"{CellTag} #{BuildNumber} {BuildName}".Trim();
	}
	
	[SetsRequiredMembers]
	protected ExperimentTestCellDto(ExperimentTestCellDto original)
	{
		TestCellId = original.TestCellId;
		CellTag = original.CellTag;
		HasPatButton = original.HasPatButton;
		Composition = original.Composition;
		Channel = original.Channel;
		TestCellPatCellType = original.TestCellPatCellType;
		BuildNumber = original.BuildNumber;
		BuildName = original.BuildName;
		Executions = original.Executions;
		FreedEarly = original.FreedEarly;
	}

	public ExperimentTestCellDto()
	{
		CellTag = string.Empty;
		BuildName = string.Empty;
		Executions = Array.Empty<ExperimentScriptExecutionDto>();
	}
}
