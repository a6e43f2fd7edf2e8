using SollaRix.Server.Utils.Common.CQRS;


namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

/// <summary>
/// DTO for dashboard experiment data
/// </summary>
public record DashboardExperimentDto : IServerDto
{
    /// <summary>
    /// Id of the experiment
    /// </summary>
    public required Guid Id { get; init; }

    /// <summary>
    /// Description of the running experiment
    /// </summary>
    public string? ExperimentDescription { get; set; }

    /// <summary>
    /// Description of the running cell group
    /// </summary>
    public string? CellGroupDescription { get; set; }
}
