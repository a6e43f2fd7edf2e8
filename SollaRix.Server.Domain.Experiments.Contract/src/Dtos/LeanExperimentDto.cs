/*
 * A value-compared record summarizing one experiment. Id, Name, ExperimentNumber and Description
 * must be given at creation and stay fixed, while the remaining state, progress, counter and
 * timestamp fields can be set afterwards.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record LeanExperimentDto : IServerDto
{
    public required Guid Id { get; init; }
    public required string Name { get; init; }
    public required long ExperimentNumber { get; init; }
    public required string Description { get; init; }
    public string? ExperimentRelativePath { get; set; }
    /// <summary>
    /// Unlike the identity fields it is optional and stays at default(DateTimeOffset) when omitted.
    /// </summary>
    public DateTimeOffset Created { get; init; }
    /// <summary>
    /// Starts as a new instance, so it is non-null unless reassigned.
    /// </summary>
    public ExperimentActionsDto Actions { get; set; } = new();
    public ExperimentStateDto? State { get; set; }
    public CalculatedExperimentState CalculatedExperimentState { get; set; }
    public double CalculatedExperimentProgress { get; set; }
    public int FinishedScriptExecutionsCount { get; set; } = 0;
    public int ScriptExecutionsCount { get; set; } = 0;
    public int PotentialNewScriptExecutionsCount { get; set; } = 0;
    public DateTimeOffset? Closed { get; set; } = null;
    public ExecutionNotificationSeverityDto? Notification { get; set; }
}
