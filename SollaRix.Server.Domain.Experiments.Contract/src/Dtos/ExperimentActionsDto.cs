/*
 * Carries flags telling a client whether an experiment may start or stop.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos;

public record ExperimentActionsDto
{
	public bool CanStart { get; init; }
	public string? CanNotStartReason { get; init; }
	public bool CanStop { get; init; }
}
