/*
 * Mutable record holding a controller's network connection flag, an optional version pair, an
 * optional start id and the reasons given for disconnection.
 */
using SollaRix.Server.Domain.TestCells.Contract;
using System.Text.Json.Serialization;
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

public record ConnectionState
{
    public bool IsNetworkConnected { get; set; }

    public AvailableVersion? AvailableVersion { get; set; }

    /// <summary>
    /// Starts as an empty array rather than null when no value is assigned.
    /// </summary>
    public ControllerDisconnectionReasons[] DisconnectionReasons { get; set; } = Array.Empty<ControllerDisconnectionReasons>();

    public Reason? DisconnectionReason { get; set; }

    public Guid? ControllerStartId { get; set; }
}
