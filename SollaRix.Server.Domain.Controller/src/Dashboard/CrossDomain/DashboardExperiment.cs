/*
 * Identifies an experiment by its required id; both descriptions are optional and, unlike the id,
 * can be changed after creation.
 */
namespace SollaRix.Server.Domain.Controller.Dashboard.CrossDomain;


public record DashboardExperiment
{
    public required Guid ExperimentId { get; init; }
    public string? ExperimentDescription { get; set; }
    public string? CellGroupDescription { get; set; }
}
