using SollaRix.Server.Domain.Common.Contract.Controllers;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;


namespace SollaRix.Server.Domain.Controllers.Contract.Dashboard.Dtos;

/// <summary>
/// Controller state in dashboard screen
/// </summary>
public record DashboardControllerStateDto
{
    /// <summary>
    /// Embedded computer DTO
    /// </summary>
    public EmbeddedComputerDto? EmbeddedComputer { get; set; } = null!;

    /// <summary>
    /// All temperature controllers using this controller
    /// </summary>
    public TemperatureControllerInControllerDto[]? TemperatureControllers { get; set; } = null!;

    /// <summary>
    /// All channels
    /// </summary>
    public DashboardChannelDto[]? Channels { get; set; } = null!;

    /// <summary>
    /// Server info
    /// </summary>
    public ServerDto? Server { get; set; } = null!;

    /// <summary>
    /// Tester type
    /// </summary>
    public TesterTypeDto TesterType { get; set; }
}
