/*
 * Holds one script run inside an experiment: fixed identifiers and placement set once at creation,
 * plus settable progress, log-derived figures and final results that are updated as the run goes
 * on. Because it is a record, equality compares every member, but the arrays and the dictionary
 * compare by reference.
 */
using System.Collections.Generic;
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

public record ExperimentScriptExecution
{
   // statičko

   public Guid ScriptExecutionId { get; init; }

   public Guid ScriptId { get; init; }

   public string ScriptName { get; init; } = string.Empty;

   public ScriptType ScriptType { get; init; }

   public Guid TestCellId { get; init; }

   public string CellTag { get; set; } = string.Empty;

   public IDynamicField[] TestCellCompositionFields { get; set; } = [];

   /// <summary>
   /// The compiler rejects any object initializer that leaves this out, unlike the other
   /// identifiers, which default to an empty Guid.
   /// </summary>
   public required Guid ControllerId { get; set; }

   public Guid ExperimentId { get; init; }

   public Guid ExperimentCellGroupId { get; init; }

   /// <summary>
   /// This is init-only and starts as Created, so moving to another state means making a copy with
   /// a with expression.
   /// </summary>
   public ScriptExecutionState ScriptExecutionState { get; init; } = ScriptExecutionState.Created;

   // statička - sadašnji index u nizu scriptova u batchu

   public int Position { get; init; }

   // izvedena iz operacija loga

   public long LineCount { get; set; }

   public double Time { get; set; }

   /// <summary>
   /// Required yet nullable: callers must set it, and may set it explicitly to null when the run
   /// has not started.
   /// </summary>
   public required DateTimeOffset? StartedOn { get; set; }

   public double EstimatedFileSizeInMb { get; set; }

   public double? ProgressInPercent { get; set; }

   public double? AvgLinesPerSeconds { get; set; }

   // finalna

   public int Step { get; set; }

   public int Cycle { get; set; }

   public bool HasNotConfirmedWarnings { get; set; }

   public bool HasNotConfirmedErrors { get; set; }

   public string ScriptExecutionStateDescription { get; set; } = string.Empty;

   public bool DataStreamRequested { get; set; }

   public required string RelativeExportPath { get; set; }

   public ExperimentDataView[] DataViews { get; set; } = [];

   public ExperimentScriptExecutionRuntimeStateDto[] RuntimeState { get; set; } = [];

   public ScriptExecutionStatisticsTemperatureRequestDto? TemperatureRequest { get; set; }

   /// <summary>
   /// A with copy shares this same dictionary instance, so adding entries through one copy shows up
   /// in the other.
   /// </summary>
   public Dictionary<string, string> OutputVariables { get; set; } = new();
}
