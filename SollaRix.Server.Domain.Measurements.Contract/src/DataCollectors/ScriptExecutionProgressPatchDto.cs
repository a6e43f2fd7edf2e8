/*
 * Mutable patch record holding one script execution's progress snapshot: its identifiers,
 * counters, state text, runtime state and output variables.
 */
using System;
using System.Collections.Generic;

using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.DataCollectors;

/// <summary>
/// Record equality compares each member, but RuntimeState and OutputVariables compare by reference,
/// not by contents.
/// </summary>
public record class ScriptExecutionProgressPatchDto : IPatch
{
    public Guid ExperimentId { get; set; }
    public Guid CellGroupId { get; set; }
    public Guid TestCellId { get; set; }
    public Guid ScriptId { get; set; }
    public Guid ScriptExecutionId { get; set; }
    public double Progress { get; set; }
    public double Time { get; set; }
    public long LineCount { get; set; }
    public double AvgLinePerSeconds { get; set; }
    public double EstimatedFileSizeInMb { get; set; }
    public int Step { get; set; }
    public int Cycle { get; set; }
    /// <summary>
    /// Each required member must be set in every object initializer, or creation does not compile.
    /// </summary>
    public required string StateDescription { get; set; }
    public bool DataStreamRequested { get; set; }
    public bool DataStreamStopped { get; set; }
    public required string CellTag { get; set; }
    public required ScriptExecutionState State { get; set; }
    public required ScriptExecutionRuntimeStateDto[] RuntimeState { get; set; }
    public ScriptExecutionStatisticsTemperatureRequestDto TemperatureRequest { get; set; }
    /// <summary>
    /// Starts as an empty dictionary, so it is non-null unless a caller assigns null.
    /// </summary>
    public Dictionary<string, string> OutputVariables { get; set; } = [];
}
