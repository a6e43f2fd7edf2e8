/*
 * Holds four counts describing a device's channels and connected USB devices as a mutable record
 * that implements IDto; each count starts at zero.
 */
namespace NorraVio.Controller.Collections.Dto.ControllerDevice;

using NorraVio.Core.Observers;

public sealed record ChannelOverviewDto : IDto
{
    public int ConnectedUsbDevices { get; set; }

    public int ChannelsProcessing { get; set; }

    public int ChannelsWithoutHardware { get; set; }

    public int ChannelsWithInsertedCells { get; set; }
}
