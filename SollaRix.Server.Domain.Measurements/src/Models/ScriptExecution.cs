/*
 * Records one run of a script on a test cell and channel within an experiment, with its mutable
 * state, attempt number, lifecycle timestamps and statistics cache, and can reduce itself to a
 * smaller reference record or a slash-separated path string.
 */
using SollaRix.Server.Domain.Common.Contract.ScriptExecutions;
using SollaRix.Server.Utils.Common.Domains;

namespace SollaRix.Server.Domain.Measurements.Models;

public record ScriptExecution (
    ScriptExecutionState State,
    ScriptExecutionExperimentReference Experiment,
    ScriptExecutionChannelReference Channel,
    ScriptExecutionTestCellReference TestCell,
    ScriptExecutionScriptReference Script,
    ScriptExecutionTemperatureControllerReference TemperatureController,
    int Position
) : BaseEntity
{
    /// <summary>
    /// Counting starts at 1, so a newly built execution is treated as its first attempt.
    /// </summary>
    public int Attempt { get; set; } = 1;

    /// <summary>
    /// Stamped with the local clock and offset at construction.
    /// </summary>
    public DateTimeOffset? CreatedOn { get; set; } = DateTimeOffset.Now;

    public DateTimeOffset? QueuedOn { get; set; }

    public DateTimeOffset? StartedExecutionServerInfoOn { get; set; }

    public DateTimeOffset? FinishedExecutionServerInfoOn { get; set; }

    public DateTimeOffset? DataCollectedOn { get; set; }
    
    public ScriptExecutionStatisticsCache? StatisticsCache { get; set; } = new ScriptExecutionStatisticsCache();
    
    public DateTimeOffset? MarkedForDeletionOn { get; set; }

    public string RelativeExportPath { get; set; } = string.Empty;

    /// <summary>
    /// Redeclaring the positional State with a setter replaces the generated init-only property, so
    /// the state can change after construction.
    /// </summary>
    public ScriptExecutionState State { get; set; } = State;
    
    /// <summary>
    /// Id is not a positional parameter here; it comes from BaseEntity.
    /// </summary>
    public FullScriptExecutionReference ToReference()
        => new FullScriptExecutionReference(
            Id, 
            Experiment, 
            Channel, 
            TestCell,
            Script
        );

    /// <summary>
    /// For example, experiment "E1", group "G", cell tag "C7" and script "S" give "E1/G/C7/S".
    /// </summary>
    public string ToReferenceString()
        => $"{Experiment.ExperimentName}/{Experiment.ExperimentCellGroupName}/{TestCell.CellTag}/{Script.ScriptName}";
}
