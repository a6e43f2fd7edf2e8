/*
 * Connection states of a board. Three multi-word members carry Description text with spaces. The
 * other members have no Description.
 */
using System.ComponentModel;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public enum BoardConnectionStateDto
{
    [Description("Uninitialized Hardware")]
    UninitializedHardware,
    [Description("Checking Firmware")]
    CheckFirmware,
    Connecting,
    Initializing,
    Connected,
    Disconnecting,
    Disconnected,
    Error,
    [Description("Not Found")]
    NotFound,
    /// <summary>
    /// Values follow declaration order, from 0 for UninitializedHardware to 9 here.
    /// </summary>
    Detected
}
