/*
 * A mutable record that carries one script execution's identity, its references to experiment,
 * channel, test cell and script, its lifecycle timestamps and its live progress counters.
 * ToDescription and ToReference build a display string and a smaller reference from the nested
 * references, so Experiment, Script and TestCell must be set before either is called. ApplyPatch
 * changes only the progress fields in place, leaving the rest of the record untouched.
 */
namespace SollaRix.Server.Domain.Measurements.Contract;

using Common.Contract.ScriptExecutions;
using Common.Contract.References.Dtos;
using Utils.Common.CQRS;
using DataViews;
using DataCollectors;

public record ScriptExecutionDto : IServerDto, IPatchable{
    public required Guid Id { get; set; }
    public required int Attempt { get; set; }
    public required ScriptExecutionState State { get; set; }
    public required ScriptExecutionExperimentReferenceDto Experiment { get; set; }
    
    /// <summary>
    /// Channel is required yet nullable, so every initializer must name it but may set it to null.
    /// </summary>
    public required ScriptExecutionChannelReferenceDto? Channel { get; set; }
    public required ScriptExecutionTestCellReferenceDto TestCell { get; set; }
    public required ScriptExecutionScriptReferenceDto Script { get; set; }
    public int Position { get; set; }
    public DateTimeOffset? CreatedOn { get; set; }
    public DateTimeOffset? QueuedOn { get; set; }
    public DateTimeOffset? StartedExecutionServerInfoOn { get; set; }
    public DateTimeOffset? FinishedExecutionServerInfoOn { get; set; }
    public DateTimeOffset? DataCollectedOn { get; set; }
    public required string RelativeExportPath { get; set; }
    public DataViewReferenceDto[] DataViews { get; set; } = [];
    
    public int Cycle { get; set; }
    public int Step { get; set; }
    public double Progress { get; set; }
    public double Time { get; set; }

    public bool HasNotConfirmedErrors { get; set; }
    public bool HasNotConfirmedWarnings { get; set; }
    
    public ScriptExecutionStatisticsTemperatureRequestDto? TemperatureRequest { get; set; } 
    public ScriptExecutionTemperatureControllerReferenceDto? TemperatureController { get; set; }

    /// <summary>
    /// The "d" format gives the current culture's short date; a null StartedExecutionServerInfoOn
    /// leaves empty parentheses, e.g. "Exp / Group / Script / Tag ()".
    /// </summary>
    public string ToDescription() => 
        $"{Experiment.ExperimentName} / {Experiment.ExperimentCellGroupName} / {Script.ScriptName} / {TestCell.CellTag} ({StartedExecutionServerInfoOn?.ToString("d")})";

    public DataViews.ScriptExecutionReferenceDto ToReference() 
        => new(Id, Experiment, Script, TestCell.ToSmallDto());

    /// <summary>
    /// Any patch that is not a ScriptExecutionProgressPatchDto is ignored without error; State and
    /// the timestamps are never changed here.
    /// </summary>
    public void ApplyPatch(IPatch patch)
    {
        if(patch is ScriptExecutionProgressPatchDto dto)
        {
            Progress = dto.Progress;
            Time = dto.Time;
            Step = dto.Step;
            Cycle = dto.Cycle;
        }
    }
}
