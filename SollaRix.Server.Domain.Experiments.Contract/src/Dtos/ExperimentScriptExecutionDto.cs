/*
 * Carries the state and progress of one run of an experiment script, together with its script,
 * data views, runtime state and output variables. The parameterless constructor gives the arrays,
 * the dictionary and the state description non-null empty defaults. The protected copy constructor
 * serves `with` expressions and copies every property by plain assignment.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentScriptExecutionDto
{
	/// <summary>
	/// Required along with RelativeExportPath and StartedOn, so an initializer that leaves out any
	/// of the three does not compile.
	/// </summary>
	public required ExperimentScriptDto Script { get; set; }
	
	[Key]
	public Guid ScriptExecutionId { get; set; }
	
	public ScriptExecutionState ScriptExecutionState { get; set; }

	public double Progress { get; set; }
	
	public double ScriptTime { get; set; }
  
	public long LineCount { get; set; }
  
	public double AvgLinesPerSeconds { get; set; }
  
	public int Step { get; set; }
  
	public int Cycle { get; set; }
	
	public ExecutionNotificationSeverityDto? Notification { get; set; }
	
	public int Position { get; set; }
	
	public string ScriptExecutionStateDescription { get; set; }
	
	public bool DataStreamRequested { get; set; }

	public required string RelativeExportPath { get; set; }
	
	public ExperimentDataViewDto[] DataViews { get; set; }
	
	public ExperimentDataViewDto? DefaultScriptExecutionDataView { get; set; }
	
	/// <summary>
	/// Required but nullable: initializers must name it explicitly, even when the run has not
	/// started and the value is null.
	/// </summary>
	public required DateTimeOffset? StartedOn { get; set; }
	
	public ExperimentScriptExecutionRuntimeStateDto[] RuntimeState { get; set; }
	
	public ScriptExecutionStatisticsTemperatureRequestDto? TemperatureRequest { get; set; }
	
	public Dictionary<string,string> OutputVariables { get; set; }
	
	[SetsRequiredMembers]
	protected ExperimentScriptExecutionDto(ExperimentScriptExecutionDto original)
	{
		Script = original.Script;
		ScriptExecutionId = original.ScriptExecutionId;
		ScriptExecutionState = original.ScriptExecutionState;
		Progress = original.Progress;
		ScriptTime = original.ScriptTime;
		LineCount = original.LineCount;
		AvgLinesPerSeconds = original.AvgLinesPerSeconds;
		Step = original.Step;
		Cycle = original.Cycle;
		Notification = original.Notification;
		Position = original.Position;
		ScriptExecutionStateDescription = original.ScriptExecutionStateDescription;
		DataStreamRequested = original.DataStreamRequested;
		RelativeExportPath = original.RelativeExportPath;
		DataViews = original.DataViews;
		DefaultScriptExecutionDataView = original.DefaultScriptExecutionDataView;
		StartedOn = original.StartedOn;
		RuntimeState = original.RuntimeState;
		TemperatureRequest = original.TemperatureRequest;
		// Arrays and the dictionary are copied by reference, so a `with` copy and its source share
		// OutputVariables, and a key added through one is visible through the other.
		OutputVariables = original.OutputVariables;
	}

	public ExperimentScriptExecutionDto()
	{
		ScriptExecutionStateDescription = string.Empty;
		DataViews = Array.Empty<ExperimentDataViewDto>();
		RuntimeState = Array.Empty<ExperimentScriptExecutionRuntimeStateDto>();
		OutputVariables = new();
	}
}
