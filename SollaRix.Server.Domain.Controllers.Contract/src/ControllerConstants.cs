/*
 * Entity-type name strings. ControllerEntityType is the value every command above passes to
 * EntityInformation. As consts, the values are compiled into callers.
 */
namespace SollaRix.Server.Domain.Controllers.Contract;

public static class ControllerConstants
{
    public const string ControllerEntityType = "Controller";
    public const string MultimeterEntityType = "MultiMeter";
    public const string DiscoveredControllerEntityType = "DiscoveredController";
    public const string ChannelCellInsertionVirtualEntityType = "UnassignedChannelWithCell";
    public const string ChamberVirtualEntityType = "Chamber";
}
