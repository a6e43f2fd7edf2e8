/*
 * Describes a controller's connection: network link, available version, disconnection reasons, and
 * a display state marked IgnoreForMapping.
 */
using SollaRix.Server.Utils.Common.Mapping;
using SollaRix.Server.Utils.Common.Reasons.Dtos;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ConnectionStateDto
{
    [IgnoreForMapping]
    public string? CalculatedDisplayState { get; set; }

    public bool IsNetworkConnected { get; set; }
    public AvailableVersionDto? AvailableVersion { get; set; }
    /// <summary>
    /// Defaults to an empty array rather than null.
    /// </summary>
    public ControllerDisconnectionReasonsDto[] DisconnectionReasons { get; set; } = [];
    public ReasonDto? DisconnectionReason { get; set; }
}
